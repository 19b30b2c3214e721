using UnityEngine;

public class BaseStateMachine : MonoBehaviour
{
    // Keep track of current state
    private BaseState currentState;

    // Executes once when the script is first run
    private void Start()
    {
        // Set current state to some initial state
        currentState = GetInitialState();

        // And run Enter() because we're starting inside it already
        currentState?.Enter();
    }

    // Runs Update Logic from current state every frame
    private void Update()
    {
        // A null state is allowed here, which is what a machine without an initial state relies
        // on.
        currentState?.UpdateLogic();
    }

    // Runs Late Update Logic from current state every frame
    private void LateUpdate()
    {
        currentState?.LateUpdateLogic();
    }

    // Primary function used to change states
    public void ChangeState(BaseState newState)
    {
        // Exit current state
        currentState?.Exit();

        // Change to new state
        currentState = newState;
        // Enter runs after currentState is replaced, so a state calling ChangeState from Enter
        // leaves the newer state current. Only the old state may be null.
        currentState.Enter();
    }

    // Get our game starting state
    protected virtual BaseState GetInitialState()
    {
        // The base machine starts without a state and does nothing per frame until ChangeState is
        // called.
        return null;
    }
}
