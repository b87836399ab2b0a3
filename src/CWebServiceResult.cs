using UnityEngine;


namespace WebService
{
    public class CWebServiceResult
    {
        private CJsonValue m_jsonValue;
        private JSONObject m_jsonObject;
        private object[] m_userData;
        private byte[] m_binaryData;
        
        
        public CWebServiceResult(string sJson, params object[] userData)
        {
            _Create(new CJsonValue(sJson), null, new JSONObject(sJson), userData);
        }

        
        private void _Create(CJsonValue jsonValue, byte[] byteData, JSONObject jso, params object[] userData)
        {
            m_jsonValue = (jsonValue != null) ? jsonValue : new CJsonValue();
            m_jsonObject = jso;
            m_userData = userData;
            m_binaryData = byteData;

#if UNITY_EDITOR
            if (jsonValue != null) {
                UnityEngine.Debug.Log( "Jsons:\n" + jsonValue.PrettyPrint() );
            }
#endif
        }

        public CJsonValue jsonValue
        {
            get {
                return m_jsonValue;
            }
        }

        public JSONObject jsonObject
        {
            get {
                return m_jsonObject;
            }
        }

        public object[] userData
        {
            get {
                return m_userData;
            }
        }

        public byte[] binaryData
        {
            get {
                return m_binaryData;
            }
        }
        
        public bool IsTimeoutOrNoConnection()
        {
            return (IsTimeout() || IsNoConnection());
        }

        public bool IsTimeout()
        {
            return (jsonValue.ToString() == "Timeout");
        }

        public bool IsNoConnection()
        {
            return jsonValue.Get<bool>("ConnectionFailed");
        }
        
        public override string ToString()
        {
            return string.Format("JSON={0}\nUserData=[{1}]", m_jsonValue, m_userData);
        }
    }
}
