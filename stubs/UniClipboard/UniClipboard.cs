// Stand-in for the UniClipboard plug-in: the device clipboard is a text held in this process.
public static class UniClipboard
{
    private static string text = "";

    public static void SetText(string value)
    {
        text = value ?? "";
    }

    public static string GetText()
    {
        return text;
    }
}
