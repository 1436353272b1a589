/*
 * Covers the framework's core services: collision pairing by attribute, sound loading and
 * playback, animated GIF frames as textures, and small math, flag, storage and map helpers. Tests
 * that use singletons start with Play.Reset and advance time with Play.Frames or Play.Until before
 * asserting. The sound test writes its own WAV files to a temp folder and points UNITY_RESOURCES
 * at it, clearing the variable in finally; the GIF test writes its image to a temp path the same
 * way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Framework.Behaviours;
using Client.Framework.Colliders;
using Client.Framework.Core;
using Client.Framework.Sounds;
using Client.Framework.Tiled;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Radius-1 circle whose attributeType and parent are both the given attribute, so a hit's
        /// parent tells which attribute collided.
        /// </summary>
        private static (ColliderCircle, List<CollisionResult>) Circle(float x, float y, int attribute)
        {
            var hits = new List<CollisionResult>();
            var c = new ColliderCircle(new Vector2(x, y), 1f) { attributeType = attribute, parent = attribute };
            // Each result is copied into a new CollisionResult, so the list keeps the values seen
            // at call time even if the passed object is later changed.
            c.onCollision = r => hits.Add(new CollisionResult { isHit = r.isHit, parent = r.parent, contactPosision = r.contactPosision, pushVector = r.pushVector });
            return (c, hits);
        }

        [Fact]
        public void CollisionManagerReportsOverlappingPairsTheAttributesAllow()
        {
            Play.Reset();
            var manager = CollisionManager.Instance;
            manager.Initialize(2, new Rect(0, 0, 100, 100));
            // Only the attribute pair (0,1) may collide.
            manager.SetAttribute(0, 1, true);
            var (zombie, zombieHits) = Circle(10, 10, 0);
            // Centres 1.5 apart with radius 1 each overlap by 2 - 1.5 = 0.5; the third circle at
            // (60,60) touches neither.
            var (human, humanHits) = Circle(11.5f, 10, 1);
            var (other, otherHits) = Circle(60, 60, 0);
            manager.AddCollider(zombie);
            manager.AddCollider(human);
            manager.AddCollider(other);

            manager.OnUpdate();
            // 属性 (0,1) だけが許されているので、0 の側にだけ届く (登録順が逆でも入れ替えて判定する)
            Assert.Single(zombieHits);
            Assert.Empty(humanHits);
            Assert.Empty(otherHits);
            Assert.Equal(1, zombieHits[0].parent);
            // The expected contact x of 10.5 is the human's near edge (11.5 - 1), and the push of
            // -0.5 along x equals the overlap, pointing away from the human.
            Assert.Equal(new Vector3(10.5f, 10, 0), zombieHits[0].contactPosision);
            Assert.Equal(new Vector3(-0.5f, 0, 0), zombieHits[0].pushVector);

            // 動かしたコライダーは登録し直され、新しい場所で当たる
            human.SetPosition(new Vector3(59, 60, 0));
            zombieHits.Clear();
            manager.OnUpdate();
            Assert.Empty(zombieHits);
            Assert.Single(otherHits);

            // 許されていない属性の組は当たらない
            manager.SetAttribute(0, 1, false);
            otherHits.Clear();
            manager.OnUpdate();
            Assert.Empty(otherHits);
            manager.SetAttribute(0, 1, true);

            // 外したコライダーにはもう当たらない
            manager.RemoveCollider(human);
            otherHits.Clear();
            manager.OnUpdate();
            Assert.Empty(otherHits);

            // 同じ所に数百あっても、組の一覧は溢れない
            for (int i = 0; i < 400; i++) manager.AddCollider(Circle(30, 30, 0).Item1);
            manager.OnUpdate();
            Assert.Empty(otherHits);
        }

        private static string WriteResources()
        {
            // A fresh folder per run keeps runs from sharing files.
            string root = Path.Combine(Path.GetTempPath(), "res-" + Guid.NewGuid().ToString("N"));
            // 1 秒の無音 WAV (8 kHz, 8 bit, mono)
            var wav = new List<byte>();
            // The RIFF size counts everything after its own 8-byte header: 36 bytes of header
            // fields plus 8000 data bytes.
            wav.AddRange(System.Text.Encoding.ASCII.GetBytes("RIFF")); wav.AddRange(BitConverter.GetBytes(36 + 8000));
            wav.AddRange(System.Text.Encoding.ASCII.GetBytes("WAVEfmt ")); wav.AddRange(BitConverter.GetBytes(16));
            wav.AddRange(new byte[] { 1, 0, 1, 0 }); wav.AddRange(BitConverter.GetBytes(8000)); wav.AddRange(BitConverter.GetBytes(8000));
            wav.AddRange(new byte[] { 1, 0, 8, 0 }); wav.AddRange(System.Text.Encoding.ASCII.GetBytes("data")); wav.AddRange(BitConverter.GetBytes(8000));
            wav.AddRange(Enumerable.Repeat((byte)128, 8000));
            foreach (string dir in new[] { "BGM", "SE" })
            {
                Directory.CreateDirectory(Path.Combine(root, "Sounds", dir));
                // Written as Sounds/BGM/bgm1.wav and Sounds/SE/se1.wav, matching the names loaded
                // below.
                File.WriteAllBytes(Path.Combine(root, "Sounds", dir, dir.ToLower() + "1.wav"), wav.ToArray());
            }
            return root;
        }

        [Fact]
        public void SoundManagerPlaysLoadedSoundsAndKeepsVolumes()
        {
            Play.Reset();
            Environment.SetEnvironmentVariable("UNITY_RESOURCES", WriteResources());
            try
            {
                var sound = SoundManager.Instance;
                sound.volume.BGM = 0.8f;
                sound.LoadBGM("bgm1");
                // "missing" has no file, yet the ResourcesLoaded callback must still run within
                // two frames.
                sound.LoadSE("se1", "missing");
                bool loaded = false;
                ResourceManager.Instance.ResourcesLoaded(() =>
                {
                    sound.SetBGM("bgm1");
                    sound.SetSE("se1");
                    sound.PlayBGM("bgm1");
                    sound.PlaySE("se1");
                    loaded = true;
                });
                Play.Frames(2);
                Assert.True(loaded);
                AudioSource[] sources = sound.GetComponentsInChildren<AudioSource>();
                // Nine AudioSources are expected under the manager, the first playing BGM and the
                // second the first SE.
                Assert.Equal(9, sources.Length);
                Assert.True(sources[0].isPlaying && sources[0].loop);
                Assert.Equal("bgm1", sources[0].clip.name);
                Assert.Equal("se1", sources[1].clip.name);
                Assert.True(sources[1].isPlaying);
                // The SE clip lasts one second, so after 40 more frames it must have ended while
                // the looping BGM keeps playing.
                Play.Frames(40);
                Assert.False(sources[1].isPlaying);
                Assert.True(sources[0].isPlaying);

                sound.StopBGM();
                Assert.False(sources[0].isPlaying);
                sound.PlayBGM("bgm1");
                sound.FadeOutBGM(0.5f);
                Play.Frames(5);
                // Partway through the fade the volume is below the set BGM level; once it finishes
                // the source stops.
                Assert.True(sources[0].isPlaying && sources[0].volume < sound.volume.BGM);
                Play.Frames(15);
                Assert.False(sources[0].isPlaying);

                sound.volume.BGM = 0.3f;
                sound.volume.Mute = true;
                // A new SoundVolume must read back what the old one stored, so volumes persist; 2
                // is the decimal precision of the comparison.
                var read = new SoundVolume();
                read.Initialize();
                Assert.Equal(0.3f, read.BGM, 2);
                Assert.True(read.Mute);
                Play.Frames(1);
                // Mute reaches every source within one frame.
                Assert.True(sources.All(s => s.mute));
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_RESOURCES", null);
            }
        }

        // 1x1 の 2 フレーム GIF (赤、青)
        private static readonly byte[] Gif = new byte[]
        {
            0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 1, 0, 1, 0, 0xF0, 0, 0, 0xFF, 0, 0, 0, 0, 0xFF,
            0x21, 0xFF, 0x0B, 0x4E, 0x45, 0x54, 0x53, 0x43, 0x41, 0x50, 0x45, 0x32, 0x2E, 0x30, 3, 1, 0, 0, 0,
            0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x44, 1, 0,
            0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x4C, 1, 0,
            0x3B,
        };

        [Fact]
        public void GifPlayerCyclesFramesAndIgnoresMissingFile()
        {
            Play.Reset();
            var log = Play.CaptureLog();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".gif");
            File.WriteAllBytes(path, Gif);
            var go = new GameObject("gif");
            var image = go.AddComponent<RawImage>();
            var gif = go.AddComponent<UniGifImageCustom>();

            // A missing path is logged and leaves loaded false without throwing.
            gif.Load(path + ".none", p => { }, () => { });
            Assert.Contains(log, l => l.Contains("がありません"));
            Assert.False(gif.loaded);

            float progress = 0;
            bool completed = false;
            gif.Load(path, p => progress = p, () => completed = true);
            Assert.True(Play.Until(() => completed, 5));
            // Progress reaches exactly 1 by the time the completion callback fires.
            Assert.Equal(1f, progress);
            Play.Frames(1);
            var first = image.texture;
            Assert.Equal(new byte[] { 0xFF, 0, 0, 0xFF }, ((Texture2D)first).GetRawTextureData());
            // Three more frames move to the second GIF frame, a different Texture2D; three after
            // that return to the very first object, so frame textures are reused, not rebuilt.
            Play.Frames(3, 1f / 30);
            var second = (Texture2D)image.texture;
            Assert.NotSame(first, second);
            Assert.Equal(new byte[] { 0, 0, 0xFF, 0xFF }, second.GetRawTextureData());
            Play.Frames(3, 1f / 30);
            Assert.Same(first, image.texture);
        }

        [Fact]
        public void MathAndFlagUtilities()
        {
            AMath.Srand();
            for (int i = 0; i < 200; i++)
            {
                int r = AMath.Rand(3, 5);
                Assert.InRange(r, 3, 5);
                // Index 1 has weight 0 and must never be drawn; an empty table gives -1.
                Assert.NotEqual(1, AMath.Lots(new[] { 1, 0, 1 }));
            }
            Assert.Equal(-1, AMath.Lots(new int[0]));
            Assert.Equal(27, (int)AMath.Pow(3, 3));
            Assert.Equal(1, (int)AMath.Pow(3, 0));
            Assert.Equal(225, (int)AMath.Pow(1.5f, 2, 10000, 100));
            // Liner maps 5 from 0..10 onto 10..20, giving 15.
            Assert.Equal(15f, AMath.Liner(5, 0, 10, 10, 20));
            // RoundDeg folds angles into ±180: 270 - 360 = -90 and -270 + 360 = 90.
            Assert.Equal(-90f, AMath.RoundDeg(270));
            Assert.Equal(90f, AMath.RoundDeg(-270));
            Assert.Equal(2f * Mathf.PI - 4f, AMath.RoundPI(-4f), 3);
            Assert.Equal(-2, AMath.RoundToInt(-1.55f));
            Assert.Equal(0f, AMath.Angle2DDeg(new Vector2(1, 1), new Vector2(1, 1)), 3);
            // The sign tells the side: a target to the right of forward gives +90, to the left
            // -90.
            Assert.Equal(90f, AMath.AngleY(Vector3.forward, new Vector3(1, 0, 0)), 3);
            Assert.Equal(-90f, AMath.AngleY(Vector3.forward, new Vector3(-1, 0, 0)), 3);
            Assert.Equal(3, AMath.Range(0, 7, 3));

            var flag = new BitFlag();
            flag.Add(AMath.BIT1 | AMath.BIT3);
            flag.Remove(AMath.BIT1);
            Assert.True(flag.IsContain(AMath.BIT3));
            Assert.False(flag.IsContain(AMath.BIT1));
            // BIT1 | BIT3 minus BIT1 leaves 8, so BIT3 is 1 << 3 and the binary string ends in
            // 1000.
            Assert.True(flag.IsEqual(8));
            Assert.EndsWith("1000", flag.ToString());

            var storage = new GameObject("data").AddComponent<DataStrage>();
            storage.SetParam("n", 3);
            Assert.Equal(3, storage.GetParamInt("n"));
            // Missing keys give an empty string or 0 rather than throwing, and a removed key reads
            // as 0 again.
            Assert.Equal(string.Empty, storage.GetParamString("s"));
            storage.RemoveKey("n");
            Assert.Equal(0, storage.GetParamInt("n"));

            var property = new Property { { "time", "30" }, { "last", "1" }, { "rate", "0.5" } };
            Assert.Equal(30, property.GetInt("time"));
            // Missing keys fall back: GetInt to its default argument, GetBool to false, GetString
            // to null.
            Assert.Equal(7, property.GetInt("none", 7));
            Assert.True(property.GetBool("last"));
            Assert.False(property.GetBool("none"));
            Assert.Equal(0.5f, property.GetFloat("rate"));
            Assert.Null(property.GetString("none"));
            var layer = new Layer { width = 2, height = 2, data = new List<int> { 1, 2, 3, 4 } };
            // With width 2, (0,1) picks data[1 * 2 + 0] = 3, so the first argument is the column
            // and the second the row; out-of-range coordinates give -1.
            Assert.Equal(3, layer.GetSerialtileId(0, 1));
            Assert.Equal(-1, layer.GetSerialtileId(2, 0));
            Assert.Equal(-1, layer.GetSerialtileId(0, -1));
        }
    }
}
