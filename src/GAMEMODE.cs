/// <summary>
/// The game modes. Scene managers set MainRoot's current mode in Awake.
/// </summary>
public enum GAMEMODE
{
    CLASSIC,
    WC,
    CRAZY,
    NEWENDLESS,
    ZOMBIE,
    ENDLESS
}
