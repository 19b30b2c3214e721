/// <summary>
/// One state of a BaseStateMachine; subclasses override only the hooks they need.
/// </summary>
public class BaseState
{
    // Information available to all states
    public string name;
    /// <summary>
    /// Kept so a state can trigger transitions to other states itself.
    /// </summary>
    protected BaseStateMachine stateMachine;

    public BaseState(string name, BaseStateMachine stateMachine)
    {
        this.name = name;
        this.stateMachine = stateMachine;
    }

    // Anything you need to do when first transitioning to this state
    public virtual void Enter() { }

    // Called from MonoBehaviour's Update
    public virtual void UpdateLogic() { }

    // Called from MonoBehaviour's LateUpdate
    public virtual void LateUpdateLogic() { }

    // Anything you need to do when leaving this state and heading out to a new one
    public virtual void Exit() { }
}
