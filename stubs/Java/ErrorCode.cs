// Stand-in for the error codes of the vendor's network library (its C# side); only the member the
// game uses.
public enum ErrorCode
{
    ADAPTER_UNINITIALIZE = -1,
}
