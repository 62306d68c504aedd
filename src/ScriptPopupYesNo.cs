// Question: Yes closes it and calls method(ret) on the sender; No (or back) only closes it.
public class ScriptPopupYesNo : ScriptPopupOk
{
	public void Button_Yes()
	{
		Button_OK();
	}

	public void Button_No()
	{
		Close();
	}

	protected override void OnBack()
	{
		Close();
	}
}
