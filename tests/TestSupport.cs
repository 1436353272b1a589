/*
 * Static helpers shared by the tests. Reset clears engine state, PlayerPrefs and Singleton<T>
 * instances. Frames steps a fixed number of frames at 1/30 s. Until steps until a condition holds
 * or a real-time limit passes, and CaptureLog gathers log lines into a list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Tests
{
    // エンジンの代役を 1 テストごとに空にし、フレームを進める
    public static class Play
    {
        public static void Reset()
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            ResetSingletons();
        }

        // 普通のシングルトン (Singleton<T>) は静的フィールドに残るので消す
        public static void ResetSingletons()
        {
            // Scans the assembly that declares Singleton<>; only types whose direct base is a
            // Singleton<> are cleared, and each closed generic base has its own static instance
            // field set to null here.
            foreach (Type type in typeof(Client.Framework.Core.Singleton<>).Assembly.GetTypes())
            {
                Type b = type.BaseType;
                if (b == null || !b.IsGenericType || b.GetGenericTypeDefinition() != typeof(Client.Framework.Core.Singleton<>)) continue;
                b.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        /// <summary>
        /// With the default step, for example, 45 frames is 1.5 s of game time.
        /// </summary>
        public static void Frames(int count, float deltaTime = 1f / 30)
        {
            for (int i = 0; i < count; i++) Engine.Step(deltaTime);
        }

        // 条件が満たされるまで (最大 seconds 秒ぶん) フレームを進める
        public static bool Until(Func<bool> condition, float seconds = 10, float deltaTime = 1f / 30)
        {
            // The limit is wall-clock time, not game time. The condition is checked before each
            // step, so one already true returns true without stepping, and a timeout returns
            // false.
            DateTime limit = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > limit) return false;
                Engine.Step(deltaTime);
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        public static List<string> CaptureLog()
        {
            var log = new List<string>();
            // The list keeps collecting lines for as long as this handler stays attached to
            // Debug.Logged.
            Debug.Logged += log.Add;
            return log;
        }
    }
}
