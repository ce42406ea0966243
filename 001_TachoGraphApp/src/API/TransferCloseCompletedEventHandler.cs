namespace TachoGraphApp.API
{
    using System.CodeDom.Compiler;

    [GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public delegate void TransferCloseCompletedEventHandler(object sender, TransferCloseCompletedEventArgs e);
}
