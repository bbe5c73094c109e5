// The start: loads the plug-in as the mod loader does and plays a short run, printing what a
// player would see: the log, the sounds, the status once a second and the F6 menu's text.
using System;
using SandevistanMod;
using UnityEngine;
using static SandevistanMod.SandevistanGlobalManager;

Host.Boot();
RoR2.CharacterBody body = Host.SpawnBody("Commando", true);
int frame = 0;

void Play(string what, float seconds, float speed, params KeyCode[] keys)
{
    Console.WriteLine("-- " + what);
    body.moveSpeed = speed;
    for (int i = 0; i < seconds / Host.Step; i++)
    {
        Host.Frame(body, i == 0 ? keys : new KeyCode[0]);
        if (++frame % 60 == 0)
        {
            Console.WriteLine($"{frame / 60,3}s  {(IsSandevistanCurrentlyActive ? "ACTIVE " : "standby")}  bonus +{CurrentBonusSpeedPercent:F0}%  ghosts {ActiveGhostsCount}  manual {Mathf.Max(0f, ManualActiveTimer):F1}s");
        }
    }
}

Play("running at base speed", 2f, body.baseMoveSpeed);
Play("running at 2.2x base speed", 3f, body.baseMoveSpeed * 2.2f);
Play("slowing down to base speed", 2f, body.baseMoveSpeed);
KeyCode key = SandevistanPlugin.ManualActivationKey.Value;
Play("pressing " + key, SandevistanPlugin.ManualDuration.Value + 1f, body.baseMoveSpeed, key);
Play("pressing F6", Host.Step, body.baseMoveSpeed, KeyCode.F6);
foreach (GUIItem item in GUI.drawn) Console.WriteLine("   " + item);
Play("pressing F6 again (saves " + SandevistanPlugin.Instance.Config.ConfigFilePath + ")", Host.Step, body.baseMoveSpeed, KeyCode.F6);
