// Stands in for XsCommon, the in-house cross-promotion SDK: the more-games popup opens and closes at once.
using System;
using UnityEngine;

namespace XsCommon
{
    public class XsSdkManager
    {
        private static XsSdkManager s_Instance;
        public static XsSdkManager Instance { get { if (s_Instance == null) s_Instance = new XsSdkManager(); return s_Instance; } }

        public void ShowMoreGamePopup(Action _onClose = null)
        {
            Engine.Calls.Add("XsSdk.ShowMoreGamePopup");
            if (_onClose != null) _onClose();
        }
    }

    // One cross-promotion icon: an image file and the store link it opens; it draws nothing.
    public class MoreGamePopupItem : MonoBehaviour
    {
        public void Set(string imagePath, string link) { }
    }
}
