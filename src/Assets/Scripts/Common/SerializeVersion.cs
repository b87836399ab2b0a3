using System;

namespace GLib
{
    /// <summary>버전 정보</summary>
    public class GMnVersion
    {
        /// <summary>버전 생성자(기본값)</summary>
        public GMnVersion()
        {
            m_iProductNo = 0;
            m_iMajorNo = 0;
            m_iMinorNo = 0;
            m_iModifyNo = 0;
            m_sDate = DateTime.Now.ToString("yyyy.MM.dd");
            m_sTime = DateTime.Now.ToString("hh:mm:ss");
            m_sComment = string.Empty;
        }
        /// <summary>버전 생성자(버전 번호, 수정 사항)</summary>
        public GMnVersion(uint iProductNo, uint iMajorNo, uint iMinorNo, uint iModifyNo, string sComment)
        {
            m_iProductNo = iProductNo;
            m_iMajorNo = iMajorNo;
            m_iMinorNo = iMinorNo;
            m_iModifyNo = iModifyNo;
            m_sDate = DateTime.Now.ToString("yyyy.MM.dd");
            m_sTime = DateTime.Now.ToString("hh:mm:ss");
            m_sComment = sComment;
        }
        /// <summary>버전 생성자(복사 생성자 역할)</summary>
        public GMnVersion(GMnVersion rhs)
        {
            m_iProductNo = rhs.m_iProductNo;
            m_iMajorNo = rhs.m_iMajorNo;
            m_iMinorNo = rhs.m_iMinorNo;
            m_iModifyNo = rhs.m_iModifyNo;
            m_sDate = rhs.m_sDate;
            m_sTime = rhs.m_sTime;
            m_sComment = rhs.m_sComment;
        }
        /// <summary>Product 버전 번호</summary>
        public uint ProductNo() { return m_iProductNo; }
        /// <summary>Major 버전 번호</summary>
        public uint MajorNo() { return m_iMajorNo; }
        /// <summary>Minor 버전 번호</summary>
        public uint MinorNo() { return m_iMinorNo; }
        /// <summary>수정 버전 번호</summary>
        public uint ModifyNo() { return m_iModifyNo; }
        /// <summary>수정 사항</summary>
        public string Comment() { return m_sComment; }
        /// <summary>날짜</summary>
        public string Date() { return m_sDate; }
        /// <summary>Time</summary>
        public string Time() { return m_sTime; }
        /// <summary>Date + Time</summary>
        public string DateTimeString() { return m_sDate + " " + m_sTime; }

        /// <summary>버전 정보를 스트림에 저장</summary>
        public void SerializeTo(GUtStream pStream)
        {
            pStream.Write(m_iProductNo, 32);
            pStream.Write(m_iMajorNo, 32);
            pStream.Write(m_iMinorNo, 32);
            pStream.Write(m_iModifyNo, 32);
        }
        /// <summary>스트림에서 버전 정보를 읽어들인다</summary>
        public void SerializeFrom(GUtStream pStream)
        {
            pStream.Read(ref m_iProductNo, 32);
            pStream.Read(ref m_iMajorNo, 32);
            pStream.Read(ref m_iMinorNo, 32);
            pStream.Read(ref m_iModifyNo, 32);
        }

        //----------------------------------------------------------------------------
        private uint m_iProductNo;					// 프로덕트 버전 번호
        private uint m_iMajorNo;					// 메이저 버전 번호
        private uint m_iMinorNo;					// 마이너 버전 번호
        private uint m_iModifyNo;					// 수정 버전 번호
        private string m_sDate;						// 수정 날짜
        private string m_sTime;						// 수정 시간
        private string m_sComment;					// 수정 사항
    } ;
}
