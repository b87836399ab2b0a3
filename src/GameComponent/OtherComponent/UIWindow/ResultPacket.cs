/// <summary>
/// CUIMessageBox 的结果: 按下的按钮 (IDOK / IDCANCEL / IDCLOSE) 与打开时带入的资料
/// </summary>
public struct ResultPacket
{
	public enum ECommonResult
	{
		OK = CUIMessageBox.IDOK,
		CANCEL = CUIMessageBox.IDCANCEL,
		CLOSE = CUIMessageBox.IDCLOSE,
	}

	public int m_id;
	public object m_objData;
}
