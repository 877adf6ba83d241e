/// <summary>
/// Stored records and Facebook state. The lower-case names are also the field names of a player's
/// record on the game server.
/// </summary>
public enum PrefsKeys {
    LastLevelPointer,
    RecordsBlocksNumber,
    RecordsDamageNumber,
    RecordSurvivalMonsters,
    InvitedFriends,
    HaveMyDataOnFb
}
