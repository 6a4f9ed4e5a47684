// Stand-in for the RTLTMPro plug-in (namespaces RTLTMPro and RTL): RTLTextMeshPro is a TextMeshProUGUI that keeps its
// text as given and marks it right-to-left when it holds Hebrew or Arabic letters; no letters are shaped or reversed.
using System.Linq;
using TMPro;

namespace RTLTMPro
{
    public class RTLTextMeshPro : TextMeshProUGUI
    {
        public override string text
        {
            get => base.text;
            set
            {
                base.text = value;
                isRightToLeftText = RTL.TextDirection.IsRightToLeft(base.text);
            }
        }
    }
}

namespace RTL
{
    public static class TextDirection
    {
        public static bool IsRightToLeft(string s) => s != null && s.Any(c => c >= '\u0590' && c <= '\u08FF' || c >= '\uFB1D' && c <= '\uFEFC');
    }
}
