/// <summary>
/// Text kept in protected form in the code; this build keeps it as written.
/// </summary>
public class EncodeUtils {
    public static string encsec(string text) {
        return text;
    }
}
