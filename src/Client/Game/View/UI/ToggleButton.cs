/*
 * Flips pressed, shows onObject or offObject to match and then calls onClicked; the empty default
 * handler lets the button be clicked when no handler is assigned.
 */
using System;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Game.View.UI
{
    /// <summary>
    /// 押すたびに pressed が切り替わるボタン。onObject/offObject で今の状態を見せ、onClicked を呼ぶ
    /// </summary>
    public class ToggleButton : SystemBehaviour
    {
        public bool pressed = false;

        [SerializeField]
        private GameObject onObject;

        [SerializeField]
        private GameObject offObject;

        public Action onClicked = () => { };

        public void OnClick()
        {
            pressed = !pressed;
            onObject.SetActive(pressed);
            offObject.SetActive(!pressed);
            onClicked();
        }
    }
}
