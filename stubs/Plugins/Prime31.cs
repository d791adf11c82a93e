// Stand-in for the Prime31 Etcetera Android plug-in (native dialogs): there is no native dialog
// here, so the theme setting does nothing.
namespace Prime31
{
    public static class EtceteraAndroid
    {
        public static void setAlertDialogTheme(int theme)
        {
        }
    }
}
