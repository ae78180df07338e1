/// <summary>
/// Generic server response envelope holding a status code and a typed data payload.
/// </summary>
public class BcResponse<T>
{
    public int status;

    public T data;
}
