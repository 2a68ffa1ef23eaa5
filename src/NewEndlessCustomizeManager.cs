/// <summary>
/// Sets both its own static instance and the base class's static instance in Awake.
/// </summary>
public class NewEndlessCustomizeManager : EndlessCustomizeManager
{
    public static new NewEndlessCustomizeManager instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }
}
