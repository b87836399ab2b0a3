using System;
using System.Collections.Generic;

namespace GLib
{
    /// <summary>비트 단위 스트림: 값을 지정한 비트 수만큼 쓰고, 쓴 순서대로 읽는다</summary>
    public class GUtStream
    {
        /// <summary>iValue 의 하위 iBits 비트를 쓴다 (1~32)</summary>
        public void Write(uint iValue, int iBits)
        {
            if (iBits < 1 || iBits > 32)
            {
                throw new ArgumentOutOfRangeException("iBits");
            }
            for (int i = 0; i < iBits; ++i)
            {
                int iByte = m_iWriteBit >> 3;
                if (iByte >= m_listBuffer.Count)
                {
                    m_listBuffer.Add(0);
                }
                if (((iValue >> i) & 1) != 0)
                {
                    m_listBuffer[iByte] |= (byte)(1 << (m_iWriteBit & 7));
                }
                ++m_iWriteBit;
            }
        }

        /// <summary>iBits 비트를 읽어 iValue 에 넣는다. 남은 비트가 모자라면 false (iValue 는 그대로)</summary>
        public bool Read(ref uint iValue, int iBits)
        {
            if (iBits < 1 || iBits > 32)
            {
                throw new ArgumentOutOfRangeException("iBits");
            }
            if (m_iReadBit + iBits > m_iWriteBit)
            {
                return false;
            }
            uint iResult = 0;
            for (int i = 0; i < iBits; ++i)
            {
                if ((m_listBuffer[m_iReadBit >> 3] & (1 << (m_iReadBit & 7))) != 0)
                {
                    iResult |= (1u << i);
                }
                ++m_iReadBit;
            }
            iValue = iResult;
            return true;
        }

        //----------------------------------------------------------------------------
        private List<byte> m_listBuffer = new List<byte>();	// 데이터
        private int m_iWriteBit = 0;						// 쓴 비트 수
        private int m_iReadBit = 0;							// 읽은 비트 수
    }
}
