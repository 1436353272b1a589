/*
 * Carries out the commands a script engine passes in. Execute returns true for text and
 * collection, which it handles, and false for any other command. A handled command keeps
 * onFinished and calls it later, on the next tap for text or when the collection dialog closes, so
 * the script waits until then.
 */
using System;
using Client.Framework.Scripts;
using Client.Game.View.Dialog;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.Scripts
{
    /// <summary>
    /// ステージ選択のスクリプトの画面。text は文を出してタップ (OnClickNext) を待ち、
    /// collection はコレクションダイアログを開いて閉じるのを待つ
    /// </summary>
    public class StageSelectSceneScriptEngineContainer : ScriptEngineContainer
    {
        [SerializeField]
        private Text messageText;

        private CollectionDialog collectionDialog;
        private Action onNext;

        public void Initialize(CollectionDialog collectionDialog)
        {
            this.collectionDialog = collectionDialog;
            // Starts hidden; a text command shows it.
            SetActive(false);
        }

        public override bool Execute(string command, string args, Action onFinished)
        {
            switch (command)
            {
                case "text":
                    messageText.text = args;
                    onNext = onFinished;
                    SetActive(true);
                    return true;
                case "collection":
                    SetActive(false);
                    collectionDialog.Show(onFinished);
                    return true;
            }
            return false;
        }

        public override void Close()
        {
            SetActive(false);
        }

        //タップされたら次へ
        public void OnClickNext()
        {
            if (onNext == null)
            {
                return;
            }
            // Cleared before the call so that a second tap does nothing, while a callback that
            // runs the next text command can still set a new onNext.
            var callback = onNext;
            onNext = null;
            callback();
        }
    }
}
