// Stand-in for the bike SDK's Java class dorlatro/bike/unity/BikeAPI. This machine has no bike and
// no bike lobby service, so CheckService answers false and the game runs without a bike. The SDK
// checks the developer key given to Start with the vendor's licence server, which cannot be
// reached here: the check always refuses, and the status stays at 3 (auth failed).
namespace dorlatro.bike.unity
{
    public class BikeAPI
    {
        private const int STATUS_AUTH_FAILED = 3;

        private int m_iStatus;

        public static bool CheckService()
        {
            return false;
        }

        public void Start(string szDeveloperKey)
        {
            m_iStatus = STATUS_AUTH_FAILED;
        }

        public void Stop()
        {
            m_iStatus = 0;
        }

        public int GetStatus()
        {
            return m_iStatus;
        }

        public int GetTurnValue()
        {
            return 0;
        }

        public int GetSpeedValue()
        {
            return 0;
        }

        public int GetHWMagnetResist()
        {
            return 0;
        }

        public int GetButtonEvent()
        {
            return 0;
        }

        public string GetBikeID()
        {
            return string.Empty;
        }

        public void SetMagnetResist(int iResist)
        {
        }

        public void SWControlMagnetResist(bool bEnable)
        {
        }

        public void ClearAllButtonEvent()
        {
        }

        public object GetIAccountPersist()
        {
            return null;
        }
    }
}
