/// <summary>
/// The pages of the team choice, numbered 0 to 3 in this order.
/// </summary>
public enum ChooseTeamPage
{
    team,
    ball,
    field,
    confirm
}
