// The sender of a request whose reply is waited for with Net_ST.Receive_Coroutine.
public class ScriptNet
{
}
