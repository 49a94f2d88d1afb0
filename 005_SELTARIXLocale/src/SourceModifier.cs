/*
 * Two enums naming C# access modifiers and virtual-ness, with each keyword text held in a
 * Description attribute; SourceVirtual.None carries no Description.
 */
namespace SELTARIX.Locale
{
    public enum SourceModifier { 
        [System.ComponentModel.Description("private")]
        Private, 
        [System.ComponentModel.Description("public")]
        Public, 
        [System.ComponentModel.Description("protected")]
        Protected 
    }

    public enum SourceVirtual
    { 
        None, 
        [System.ComponentModel.Description("virtual")]
        Virtual, 
        [System.ComponentModel.Description("override")]
        Override, 
        [System.ComponentModel.Description("abstract")]
        Abstract, 
        [System.ComponentModel.Description("virtual abstract")]
        VirtualAbstract 
    }
}
