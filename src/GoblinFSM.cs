public class GoblinFSM
{
    /// <summary>
    /// Only gets or adds the machine; no states are registered here.
    /// </summary>
    public static FSMMachine CreateGoblinMachine(Goblin goblin)
    {
        FSMMachine fsm;

        fsm = goblin.GetComponent<FSMMachine>() ?? goblin.gameObject.AddComponent<FSMMachine>();

        return fsm;
    }
}
