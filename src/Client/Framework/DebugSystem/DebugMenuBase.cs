/*
 * Subclasses add entries in SetupDebugMenu through AddButton and AddInputField. Each entry is kept
 * for lookup by label and shown as a Text child of a panel that starts hidden. Setup must run
 * before any entry is added, because adding an entry needs the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Framework.DebugSystem
{
    /// <summary>
    /// デバッグメニュー。開発ビルドでだけ SceneBase が Setup し、SetupDebugMenu で並べた項目を
    /// パネル (開くと見える、ラベルの Text) に出す。項目は Run (ホストの debug コマンド) で実行する
    /// </summary>
    public abstract class DebugMenuBase : MonoBehaviour
    {
        /// <summary>
        /// One menu item: the label used for lookup, whether it takes text input, and the action
        /// that receives that text.
        /// </summary>
        public class Entry
        {
            public string label;
            public bool input;
            public Action<string> action;
        }

        private List<Entry> entryList = new List<Entry>();
        private GameObject panel;

        public IList<Entry> entries { get { return entryList; } }

        public void Setup()
        {
            // Every call creates a new panel, and entries added afterwards are parented to it.
            panel = new GameObject("DebugMenuPanel");
            panel.transform.SetParent(transform);
            panel.SetActive(false);
            entryList.Clear();
            SetupDebugMenu();
        }

        protected abstract void SetupDebugMenu();

        protected void AddButton(string label, Action onClick)
        {
            // Buttons ignore the text that Run passes in.
            _Add(new Entry { label = label, action = (text) => onClick() });
        }

        protected void AddInputField(string label, Action<string> onInput)
        {
            _Add(new Entry { label = label, input = true, action = onInput });
        }

        private void _Add(Entry entry)
        {
            entryList.Add(entry);
            var item = new GameObject("Debug:" + entry.label);
            item.transform.SetParent(panel.transform);
            // Input entries are shown as the label followed by "[____]", and buttons as "[label]".
            item.AddComponent<Text>().text = entry.input ? entry.label + " [____]" : "[" + entry.label + "]";
        }

        public void Open()
        {
            panel.SetActive(true);
        }

        public void Close()
        {
            panel.SetActive(false);
        }

        /// <summary>
        /// ラベルの項目を実行する (入力欄なら text を入れて決定)。無いラベルなら false
        /// </summary>
        public bool Run(string label, string text = "")
        {
            // Find returns the first entry with the label, so when labels repeat only the first
            // one runs.
            var entry = entryList.Find(e => e.label == label);
            if (entry == null)
            {
                return false;
            }
            // The typed text is logged only for input entries.
            Debug.Log("[debug] " + label + (entry.input ? " " + text : ""));
            entry.action(text);
            return true;
        }
    }
}
