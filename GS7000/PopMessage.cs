namespace GS7000
{
    // Short on-screen messages; each platform supplies its own (Android: a Toast).
    public interface PopMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
