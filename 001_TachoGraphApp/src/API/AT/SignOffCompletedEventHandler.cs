namespace TachoGraphApp.API.AT
{
    using System.CodeDom.Compiler;

    [GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public delegate void SignOffCompletedEventHandler(object sender, SignOffCompletedEventArgs e);
}
