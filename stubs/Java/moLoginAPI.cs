// Stand-in for the states of the vendor's platform sign-in module (its C# side). These are the
// numbers the sign-in stand-in, dorlatro/login/unity/LoginAPI, returns from GetStateInt; 0, the
// answer of a wrapper with no module, is CONNECTING, which does nothing.
public static class moLoginAPI
{
    public enum eState
    {
        CONNECTING = 0,
        LOGINING = 1,
        LOGIN_SUCEED = 2,
        LOGIN_FAILED = 3,
    }
}
