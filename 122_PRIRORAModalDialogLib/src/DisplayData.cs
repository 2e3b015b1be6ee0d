/*
 * Holds the values a display needs to draw one dialog, copied either from a DialogData or from
 * another DisplayData. Every property except HideButtons is set only by a constructor. HideButtons
 * starts false when built from DialogData and is carried over by the copy constructor.
 */
using System;

namespace PRIRORA.ModalDialogLib
{
    public class DisplayData
    {

        public DisplayData(DialogData dialogData)
        {
            DataId = dialogData.DialogId;
            Type = dialogData.DialogType;
            ButtonType = dialogData.ButtonType;
            TitleText = dialogData.TitleText;
            BodyText = dialogData.BodyText;
            Progress = dialogData.Progress;
        }

        public DisplayData(DisplayData d )
        {
            DataId = d.DataId;
            Type = d.Type;
            ButtonType = d.ButtonType;
            HideButtons = d.HideButtons;
            TitleText = d.TitleText;
            BodyText = d.BodyText;
            Progress = d.Progress;
        }

        public Guid DataId { get; private set; }
        public DialogType Type { get; private set; }
        public UserPromptButtonType ButtonType { get; private set; }
        public bool HideButtons { get; set; }
        public string TitleText { get; private set; }
        public string BodyText { get; private set; }
        public float Progress { get; private set; }

        public override string ToString()
        {
            // Joins the title, body, type and progress with colons, for example
            // "Title:Body:Type:0.5".
            return $"{TitleText}:{BodyText}:{Type}:{Progress}";
        }
    }
}
