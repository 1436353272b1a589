using Client.Framework.Behaviours;
using Client.Game.Scene;
using UnityEngine;

namespace Host
{
    // オープニング: 歩く人々のプレハブ、引いていくカメラ。終わると ZombieScene へ
    public static class OpeningSceneBuilder
    {
        public static void Build()
        {
            var human = SceneKit.Prefab("Prefabs/Opening/MovieHuman", SceneKit.Create("MovieHuman"));
            human.AddComponent<SkinnedMeshRenderer>();
            human.AddComponent<Animator>();
            human.AddComponent<AnimationObserver>();

            var camera = SceneKit.Add<Camera>("Main Camera");
            camera.transform.localPosition = new Vector3(0f, 1f, 10f);

            SceneKit.Add<OpeningScene>("OpeningScene", null, new
            {
                camera,
                movieHumanPrefab = human,
                materialList = SceneKit.Materials("White", "Gray", "Brown"),
                zombieMaterial = new Material { name = "Zombie" },
                humanRoot = SceneKit.Create("HumanRoot").transform,
            });
        }
    }
}
