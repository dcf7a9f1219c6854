// Stand-in for the platform's sign-in module, the Java class dorlatro/login/unity/LoginAPI. It
// signs the account of the setting LOGIN_ACCOUNT (default "rider") in over the network library's
// connection: after StartLogin it reports CONNECTING until the network is up, then LOGINING while
// it signs in, then LOGIN_SUCEED; a connection lost on the way gives LOGIN_FAILED.
using System;
using molonetwork.unity;

namespace dorlatro.login.unity
{
    public class LoginAPI
    {
        /// <summary>The account this machine signs in with.</summary>
        public static string Account = Environment.GetEnvironmentVariable("LOGIN_ACCOUNT") ?? "rider";
        /// <summary>Set when the platform's lobby was asked to open.</summary>
        public static bool LobbyStarted;

        private readonly NetworkAPI m_network;
        private moLoginAPI.eState m_eState = moLoginAPI.eState.CONNECTING;
        private bool m_bStarted;
        private bool m_bDisposed;
        private string m_szEditText;

        public LoginAPI(NetworkAPI network, NetworkAPI mainService, object accountPersist, int iMainServiceNo)
        {
            m_network = network;
            m_szEditText = Account;
        }

        public void StartLogin()
        {
            m_bStarted = true;
        }

        public int GetStateInt()
        {
            if (m_bStarted && !m_bDisposed && m_network != null)
            {
                if (m_eState == moLoginAPI.eState.CONNECTING && m_network.IsConnected())
                {
                    m_network.SignIn(m_szEditText);
                    m_eState = moLoginAPI.eState.LOGINING;
                }
                else if (m_eState == moLoginAPI.eState.LOGINING)
                {
                    m_eState = m_network.IsConnected() ? moLoginAPI.eState.LOGIN_SUCEED : moLoginAPI.eState.LOGIN_FAILED;
                }
            }
            return (int)m_eState;
        }

        public string GetAccount()
        {
            return m_eState == moLoginAPI.eState.LOGIN_SUCEED ? m_szEditText : null;
        }

        public void Dispose()
        {
            m_bDisposed = true;
        }

        // Backspace in the module's account box.
        public void RemoveEditTextLastChar()
        {
            if (m_szEditText.Length > 0)
                m_szEditText = m_szEditText.Substring(0, m_szEditText.Length - 1);
        }

        public static void StartLobby()
        {
            LobbyStarted = true;
        }
    }
}
