/// <summary>
/// Stored key suffixes shared across screens.
/// </summary>
public class generalManager {
    // Suffix of a weapon's kill count, as the heroes' kill counts are stored.
    public const string kills = "_kills";
}
