// Stand-in for the TextMesh Pro package (TMPro): TMP_Text and TextMeshPro with colour and font style flags.
using System;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Bold = 1, Underline = 4 }

    public abstract class TMP_Text : MaskableGraphic
    {
        public FontStyles fontStyle;
    }

    public class TextMeshPro : TMP_Text { }
}
