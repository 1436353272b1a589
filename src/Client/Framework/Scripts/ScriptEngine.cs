/*
 * Plays a labelled script by handing the label's command rows, one at a time, to a
 * ScriptEngineContainer whose completion callback is _Next itself, so the engine moves on only
 * when the screen finishes a command. Commands the container rejects are skipped with a warning.
 * When the list runs out, the container closes, the label's saved count rises by one and the
 * caller's callback runs.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Model.Master;
using UnityEngine;

namespace Client.Framework.Scripts
{
    /// <summary>
    /// スクリプトを見せる画面側。コマンドを実行し、終わったら (タップなど) onFinished を呼ぶ
    /// </summary>
    public abstract class ScriptEngineContainer : SystemBehaviour
    {
        // 知らないコマンドなら false
        public abstract bool Execute(string command, string args, Action onFinished);

        /// <summary>
        /// Called once after the label's last command, before the clear count is raised.
        /// </summary>
        public abstract void Close();
    }

    /// <summary>
    /// スクリプトの実行。ラベルのコマンドをコマンドマスターの index 順に一つずつ container で実行する。
    /// ラベルのクリアフラグはラベル名の PlayerPrefs の int で、Play が終わると一つ増える
    /// </summary>
    public class ScriptEngine : SceneSingleton<ScriptEngine>
    {
        private ScriptEngineContainer container;
        private ScriptCommandMaster commandMaster;
        private ScriptVarMaster varMaster;

        private List<ScriptCommandModel> commandList;
        private int commandIndex;
        private string playingLabel;
        private Action onFinished;

        public void Initialize(ScriptEngineContainer container, ScriptCommandMaster commandMaster, ScriptVarMaster varMaster)
        {
            this.container = container;
            this.commandMaster = commandMaster;
            this.varMaster = varMaster;
        }

        // Initialize 前 (プレイシーン) はマスターを MasterManager から取る
        private ScriptCommandMaster _GetCommandMaster()
        {
            if (commandMaster == null)
            {
                commandMaster = GameSingleton<MasterManager>.Instance.Get<ScriptCommandMaster>();
            }
            return commandMaster;
        }

        public bool IsExistLabel(string label)
        {
            return _GetCommandMaster().GetList(label).Count > 0;
        }

        public int GetClearFlagCount(string label)
        {
            return PlayerPrefsEx.GetInt(label, 0);
        }

        public void Play(string label, Action onFinished)
        {
            Debug.Log("ScriptEngine.Play " + label);
            playingLabel = label;
            this.onFinished = onFinished;
            commandList = _GetCommandMaster().GetList(label);
            commandIndex = 0;
            // An empty command list finishes at once: the container closes and onFinished runs
            // inside Play.
            _Next();
        }

        private void _Next()
        {
            while (commandIndex < commandList.Count)
            {
                // The index advances before Execute, so a container that calls onFinished
                // synchronously re-enters _Next at the following command.
                var model = commandList[commandIndex++];
                if (container.Execute(model.command, _ReplaceVars(model.args), _Next))
                {
                    return;
                }
                Debug.LogWarning("ScriptEngine : unknown command " + model.command);
            }
            container.Close();
            PlayerPrefsEx.AddInt(playingLabel, 1, true);
            playingLabel = null;
            var callback = onFinished;
            // Cleared before invoking, so a Play started inside the callback keeps its own
            // onFinished.
            onFinished = null;
            callback();
        }

        // 引数の {変数名} を変数マスターの値に置き換える
        private string _ReplaceVars(string args)
        {
            // Without Initialize the variable master stays null and arguments pass through
            // unchanged.
            if (varMaster == null || string.IsNullOrEmpty(args))
            {
                return args;
            }
            foreach (var model in varMaster.allList)
            {
                // Example: a variable coin with value 5 turns "get {coin}" into "get 5";
                // replacements run in list order.
                args = args.Replace("{" + model.name + "}", model.value);
            }
            return args;
        }
    }
}
