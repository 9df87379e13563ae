/// <summary>
/// Battle message ids (UNet msgType), clear of UNet's own 0-47, BUNetManager.CustomMsgType 100-104 and NetRoom.CustomMsg 200-207.
/// </summary>
public static class NetOperationType
{
    public const short ReadyFight = 300;
    public const short CommitSenteRoundSystem = 301;
    public const short CommitCardCount = 302;
    public const short RoundEnd = 303;
    public const short BattleGameOver = 304;
}
