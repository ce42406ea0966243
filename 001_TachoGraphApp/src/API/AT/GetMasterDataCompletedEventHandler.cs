namespace TachoGraphApp.API.AT
{
    using System.CodeDom.Compiler;

    [GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    public delegate void GetMasterDataCompletedEventHandler(object sender, GetMasterDataCompletedEventArgs e);
}
