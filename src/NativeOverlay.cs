using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace RollOfTheScout.PeakNativeUi
{
    /// <summary>
    /// 原生叠加层：Ensure 建一个根物体，下挂「职业分配」「职业介绍」「提示」三段 TextMeshPro 文本，
    /// 就绪后 IMGUI 不再绘制。版本号或签名不变时不重写文本，只切换显示。
    /// </summary>
    internal static class NativeOverlay
    {
        private static GameObject _root;
        private static TextMeshProUGUI _panel;
        private static TextMeshProUGUI _intro;
        private static TextMeshProUGUI _toast;
        // Null means nothing written yet, so the first push always writes.
        private static int? _panelSignature;
        private static int? _introVersion;
        private static int? _toastVersion;
        private static List<string> _introLines;

        public static bool Ready => _root != null;

        /// <summary>
        /// The root belongs to the scene it was made in; after a scene change it is gone and is
        /// made again on the next call.
        /// </summary>
        public static bool Ensure()
        {
            if (_root != null) return true;
            _root = new GameObject("RollOfTheScout.NativeOverlay");
            _root.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            _panel = AddText("ClassList");
            _intro = AddText("ClassIntro");
            _toast = AddText("Toasts");
            _panelSignature = _introVersion = _toastVersion = null;
            _introLines = null;
            return true;
        }

        public static void SetToast(List<string> toasts, int version)
        {
            if (_toastVersion == version) return;
            _toastVersion = version;
            _toast.text = string.Join("\n", toasts);
            _toast.gameObject.SetActive(toasts.Count > 0);
        }

        public static void SetPanel(string title, List<string> lines, bool visible, int signature)
        {
            if (_panelSignature != signature)
            {
                _panelSignature = signature;
                _panel.text = Compose(title, lines);
            }
            _panel.gameObject.SetActive(visible);
        }

        public static void SetPanelHidden() => _panel.gameObject.SetActive(false);

        public static void SetClassIntro(string title, List<string> lines, bool visible, int version)
        {
            // The version does not change when only the local class changes, but the caller then
            // hands over a newly built list.
            if (_introVersion != version || !ReferenceEquals(_introLines, lines))
            {
                _introVersion = version;
                _introLines = lines;
                _intro.text = Compose(title, lines);
            }
            _intro.gameObject.SetActive(visible);
        }

        public static void SetClassIntroHidden() => _intro.gameObject.SetActive(false);

        private static TextMeshProUGUI AddText(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(_root.transform);
            TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
            text.richText = true;
            text.color = Color.white;
            go.SetActive(false);
            return text;
        }

        // The title takes the IMGUI panels' title colour (1, 0.9, 0.4).
        private static string Compose(string title, List<string> lines)
            => "<color=#FFE666>" + title + "</color>\n" + string.Join("\n", lines);
    }
}
