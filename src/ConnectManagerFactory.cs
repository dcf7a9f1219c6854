/// <summary>
/// Creates the connection manager, always the Android JNI implementation.
/// </summary>
public class ConnectManagerFactory
{
    static public IConnectManager Create()
    {
        ConnectManagerAndroid ConnectManager = new ConnectManagerAndroid();
        return (IConnectManager)ConnectManager;
    }
}
