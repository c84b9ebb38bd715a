/*
 * Handler signature for an action/data string message, replying through sbresp.
 */
using System.Text;

namespace PluginAPI
{
    public delegate void SESyncStringMsgCallBack(string action, string data, ref StringBuilder sbresp);
}
