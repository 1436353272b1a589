/*
 * Sets up one play round and drives it every frame. Initialize registers the five states by name,
 * starts loading sounds, picks and loads the stage map, reads restTime and clearBlackCount from
 * it, uses up a pending fast start and places the humans. OnUpdate moves Init to Idle once the
 * fade-in ends, counts restTime down and playTime up only while Idle and not paused, passes button
 * input to the current state, runs that state and places the camera last. The states read and
 * write the public fields as the shared data of the round.
 */
using Client.Framework.Core;
using Client.Framework.InputDevice;
using Client.Framework.Scene;
using Client.Framework.Sounds;
using Client.Framework.Tiled;
using Client.Game.Controller;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Infection;
using Client.Game.Controller.Timer;
using Client.Game.Scene.Zombie.State;
using Client.Game.View.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.Scene.Zombie
{
    /// <summary>
    /// プレイシーン。今のステージのマップを読んで人を並べ、Init → Idle (プレイ) → Telop → Result と進む。
    /// lastStage (EndingScene) は最後のマップで、荷物に着くと Ending になる
    /// </summary>
    public class ZombieScene : SceneBase
    {
        public enum SaveKey
        {
            SelectPlayer,
        }

        public enum State
        {
            Init,
            Idle,
            Telop,
            Result,
            Ending,
        }

        /// <summary>
        /// Handed on as the ChangeState param: SceneTelop shows title and mission and then moves to
        /// nextState, and SceneResult loads nextScene.
        /// </summary>
        public class TelopData
        {
            public enum TelopType
            {
                Infected,
                Failed,
            }

            public TelopType telopType;
            public string title;
            public string mission;
            public string nextState;
            public string nextScene;
        }

        public const string FinalStagePath = "Stages/stageFinal";

        /// <summary>
        /// True makes Initialize load FinalStagePath and ignore the current stage number.
        /// </summary>
        public bool lastStage = false;
        public GameObject menuContainer;
        public Text timerText;
        public ScenarioContainer scenarioContainer;
        public ToggleButton viewToggle;
        public GameObject windUpButton;
        public GameObject telopContainer;
        public Text telopTitleText;
        public Text telopMissionText;
        public Camera camera;
        public Loader loader;

        public FSMController<ZombieScene> fsmController;
        public RouteController routeController;
        public int currentStage;
        public int currentLife;
        public float restTime;
        public float playTime;
        public int clearBlackCount;
        public int firstWhiteCount;
        public int clearFlag;
        public StageInfo.Result stageClearStatus;
        public int debugResult;
        public bool pause = false;
        /// <summary>
        /// _InputButtons calls OnTouched(0, ...) only when the wind-up touch differs from this
        /// value.
        /// </summary>
        public bool onWindUpPress = false;
        public bool onViewAll = false;
        public float windUpInterval = 0f;
        public bool fastStart = false;
        // SceneEnding が使う
        public int step;
        public float time;

        private string[] seList = new string[]
        {
            "se1_attack", "se2_dead1", "se4_escape",
        };

        public override void Initialize()
        {
            base.Initialize();

            // States are keyed by their enum name, so every ChangeState call and the name checks
            // in OnUpdate must use State.X.ToString().
            fsmController = new FSMController<ZombieScene>(this);
            fsmController.AddState(State.Init.ToString(), new SceneInit());
            fsmController.AddState(State.Idle.ToString(), new SceneIdle());
            fsmController.AddState(State.Telop.ToString(), new SceneTelop());
            fsmController.AddState(State.Result.ToString(), new SceneResult());
            fsmController.AddState(State.Ending.ToString(), new SceneEnding());
            fsmController.ChangeState(State.Init.ToString());

            GameSingleton<SoundManager>.Instance.LoadSE(seList);
            GameSingleton<SoundManager>.Instance.LoadBGM("death_sound1");
            // The SE and BGM are set, and the BGM started, only when the resource manager reports
            // that loading is done, which may be after Initialize returns.
            GameSingleton<ResourceManager>.Instance.ResourcesLoaded(() =>
            {
                GameSingleton<SoundManager>.Instance.SetSE(seList);
                GameSingleton<SoundManager>.Instance.SetBGM("death_sound1");
                GameSingleton<SoundManager>.Instance.PlayBGM("death_sound1", false);
            });

            // 進み具合が無ければ (ステージ 0) ステージ 1 から
            if (Singleton<StageInfo>.Instance.GetCurrentStage() == 0)
            {
                Singleton<StageInfo>.Instance.SetForwordStage(1);
                Singleton<StageInfo>.Instance.SetCurrentStage(1);
            }
            currentStage = Singleton<StageInfo>.Instance.GetCurrentStage();
            // For example, current stage 3 loads Stages/stage3.
            loader.Load(lastStage ? FinalStagePath : "Stages/stage" + currentStage);
            // These values come from the loaded map's properties, which is why Load must run
            // before them.
            restTime = loader.properties.GetFloat("restTime");
            clearBlackCount = loader.properties.GetInt("clearBlackCount");
            currentLife = Singleton<LifeCountController>.Instance.Life;

            // 速いスタートはこのステージで使い切る
            var fastKey = GameConfig.SaveKey.FastEnable.ToString();
            // The flag counts as set only when the stored string equals the key's own name; an
            // empty string or any other value means a normal start.
            fastStart = PlayerPrefsEx.GetString(fastKey) == fastKey;
            if (fastStart)
            {
                // Cleared right away so that only this round gets the fast start.
                PlayerPrefsEx.SetString(fastKey, string.Empty, true);
            }

            routeController = new RouteController();
            // Passes 2 for a fast start and 1 otherwise.
            SceneSingleton<HumanActorManager>.Instance.Initialize(loader, routeController, fastStart ? 2f : 1f);
            // Taken after the humans are placed, so it is the number the map starts with.
            firstWhiteCount = SceneSingleton<HumanActorManager>.Instance.GetRestHumanCount();
            // A click on the toggle reaches the states as touch type 1 with value 0.
            viewToggle.onClicked = () => OnTouched(1, 0);
            _UpdateTimer();
            Debug.Log(string.Format("ZombieScene stage:{0} life:{1} restTime:{2} clearBlackCount:{3} humans:{4} fast:{5}", lastStage ? "final" : currentStage.ToString(), currentLife, restTime, clearBlackCount, firstWhiteCount, fastStart));

            GameSingleton<SceneManager>.Instance.FadeIn(0.25f, "ColorFadeTransition");
        }

        public override void OnUpdate()
        {
            var stateName = fsmController.currentStateName;
            // Play and the timers start only after the fade-in finishes.
            if (stateName == State.Init.ToString() && !GameSingleton<SceneManager>.Instance.IsFading())
            {
                fsmController.ChangeState(State.Idle.ToString());
            }
            else if (stateName == State.Idle.ToString() && !pause)
            {
                // Clamped at 0 so the timer never shows a negative value; playTime has no cap, and
                // SceneResult records it in whole seconds.
                restTime = Mathf.Max(0f, restTime - Time.deltaTime);
                playTime += Time.deltaTime;
                _UpdateTimer();
            }
            // Input is read first so the state sees this frame's button changes, and the camera is
            // placed after the state's update.
            _InputButtons();
            fsmController.OnUpdate();
            _UpdateCamera();
        }

        /// <summary>
        /// UI から: type 0 は巻き戻しボタン (value 1 押した、0 離した)、type 1 は見え方の切り替え
        /// </summary>
        public void OnTouched(int type, int value)
        {
            fsmController.OnTouched(type, value);
        }

        // メニューのステージ選択ボタン
        public void OnClickStageSelect()
        {
            // Loads stage select directly, without SceneResult, so nothing is recorded and no life
            // is taken.
            GameSingleton<SceneManager>.Instance.Load("StageSelectScene", 0.25f, "ColorFadeTransition");
        }

        // 巻き戻しボタンは押している間、見え方のボタンは押した時
        private void _InputButtons()
        {
            var touched = GameSingleton<InputManager>.Instance.GetTouchGameObject(camera);
            bool windUpTouched = touched != null && touched == windUpButton;
            if (windUpTouched != onWindUpPress)
            {
                OnTouched(0, windUpTouched ? 1 : 0);
            }
            // TouchPhase.Began flips the toggle once per touch instead of on every frame it is
            // held.
            if (touched != null && touched == viewToggle.gameObject && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                viewToggle.OnClick();
            }
        }

        // 全体を見るならマップの真ん中から引いて、そうでなければプレイヤーの近くから
        private void _UpdateCamera()
        {
            var manager = SceneSingleton<HumanActorManager>.Instance;
            var target = onViewAll ? new Vector2(loader.width / 2f, loader.height / 2f) : manager.inputActor.position;
            // The map's y is negated for the camera's y; z is -20 for the whole-map view and -8
            // near the player.
            camera.transform.localPosition = new Vector3(target.x, -target.y, onViewAll ? -20f : -8f);
        }

        private void _UpdateTimer()
        {
            // Rounds up: with 0.2 seconds left it shows 1, and 0 appears only when the time is
            // out.
            timerText.text = Mathf.CeilToInt(restTime).ToString();
        }
    }
}
