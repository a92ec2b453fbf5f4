// Stand-in for the TextMesh Pro package (TMPro): TMP_Text and TextMeshPro with colour and font style flags.
using System;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }

    public abstract class TMP_Text : MaskableGraphic
    {
        public FontStyles fontStyle;
    }

    public class TextMeshPro : TMP_Text { }
}
