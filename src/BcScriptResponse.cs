/// <summary>
/// Cloud script response envelope whose data wraps the script's typed response.
/// </summary>
public class BcScriptResponse<T>
{
    public int status;

    public ScriptResponse data;

    public class ScriptResponse
    {
        public T response;
    }
}
