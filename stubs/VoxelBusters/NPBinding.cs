// Stand-in for the native plug-in (VoxelBusters NativePlugins): alert dialogs and the share sheet, answered through StandIn.NativeUI.
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

public static class NPBinding
{
    public static UI UI { get; } = new UI();
    public static Sharing Sharing { get; } = new Sharing();
}

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED, FAILED }

    public class UI
    {
        public delegate void AlertDialogCompletion(string _buttonPressed);

        public void ShowAlertDialogWithSingleButton(string _title, string _message, string _button, AlertDialogCompletion _onCompletion)
        {
            ShowAlertDialogWithMultipleButtons(_title, _message, new[] { _button }, _onCompletion);
        }

        public void ShowAlertDialogWithMultipleButtons(string _title, string _message, string[] _buttons, AlertDialogCompletion _onCompletion)
        {
            // No native dialog appears: the stub logs the dialog and queues it in
            // StandIn.NativeUI, and the completion runs only when Press is called with one of its
            // button labels.
            Debug.Log("Dialog: " + _title + " | " + _message + " | [" + string.Join("] [", _buttons) + "]");
            StandIn.NativeUI._dialogs.Add(new StandIn.NativeUI.Dialog(_title, _message, _buttons, _onCompletion));
        }

        // The popover point only places the share sheet on a tablet; nothing shows it here.
        public void SetPopoverPointAtLastTouchPosition() { }
    }

    public class ShareSheet
    {
        public string Text { get; set; }
        public bool HasScreenShot { get; private set; }
        public void AttachScreenShot() { HasScreenShot = true; }
    }

    public class Sharing
    {
        public delegate void SharingCompletion(eShareResult _result);

        public void ShowView(ShareSheet _shareView, SharingCompletion _onCompletion)
        {
            Debug.Log("Share: \"" + _shareView.Text + "\"" + (_shareView.HasScreenShot ? " with screenshot" : ""));
            // No share sheet is shown; it waits in StandIn.NativeUI until FinishShare hands a
            // result to the stored completion.
            StandIn.NativeUI.Share = _shareView;
            StandIn.NativeUI._shareDone = _onCompletion;
        }
    }
}

namespace StandIn
{
    public static class NativeUI
    {
        public class Dialog
        {
            public readonly string Title, Message;
            public readonly string[] Buttons;
            internal readonly UI.AlertDialogCompletion _done;
            internal Dialog(string title, string message, string[] buttons, UI.AlertDialogCompletion done)
            {
                Title = title;
                Message = message;
                Buttons = buttons;
                _done = done;
            }
        }

        internal static readonly List<Dialog> _dialogs = new List<Dialog>();
        internal static Sharing.SharingCompletion _shareDone;

        public static IReadOnlyList<Dialog> Dialogs { get { return _dialogs; } }
        public static ShareSheet Share { get; internal set; }

        public static bool Press(string label)
        {
            Dialog d = _dialogs.Find(x => System.Array.IndexOf(x.Buttons, label) >= 0);
            if (d == null) return false;
            _dialogs.Remove(d);
            Debug.Log("Dialog pressed: " + label);
            d._done?.Invoke(label);
            return true;
        }

        public static bool FinishShare(eShareResult result)
        {
            Sharing.SharingCompletion done = _shareDone;
            if (Share == null) return false;
            Share = null;
            _shareDone = null;
            Debug.Log("Share finished: " + result);
            done?.Invoke(result);
            return true;
        }

        public static void Reset()
        {
            _dialogs.Clear();
            Share = null;
            _shareDone = null;
        }
    }
}
