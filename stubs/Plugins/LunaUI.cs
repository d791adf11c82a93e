// Stand-in for the LunaUI text library: only the type an unused alias names.
namespace LunaUI
{
    public class LunaTextArea
    {
        public enum TextType
        {
        }
    }
}
