using System;
using System.Threading.Tasks;

public static class TaskExtensions
{
    /// <summary>
    /// Runs onDone after the task, or onError when it faulted or was cancelled. Awaiting from the
    /// main thread resumes on the engine's synchronization context, so both callbacks run in the
    /// frame loop and may touch game objects.
    /// </summary>
    public static async void Await(this Task task, Action onDone, Action<Exception> onError)
    {
        try
        {
            await task;
        }
        catch (Exception e)
        {
            onError?.Invoke(e);
            return;
        }

        onDone?.Invoke();
    }
}
