namespace TachoGraphApp.API
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;

    [GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public delegate void setReadInwithVersionCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
}
