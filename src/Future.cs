/// <summary>
/// Completes once with a result, with an error flag or by cancellation; cancel signals without
/// error and leaves result as it was, so waiters must check canceled.
/// </summary>
public class Future<T> : WaitForSignalWithError, ICoroutineResult<T>, ICancelable where T : class
{
    public T result { get; private set; }
    public bool canceled { get; private set; }

    public void done(T value)
    {
        result = value;
        signal(false);
    }

    public void doneWithError()
    {
        signal(true);
    }

    public void cancel()
    {
        canceled = true;
        signal(false);
    }
}
