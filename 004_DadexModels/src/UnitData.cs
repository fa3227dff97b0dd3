using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public partial class UnitData {
    
    private UnitDataUnit[] unitField;
    
    [System.Xml.Serialization.XmlElementAttribute("Unit")]
    public UnitDataUnit[] Unit {
        get {
            return this.unitField;
        }
        set {
            this.unitField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class UnitDataUnit:SELROVIA.DADEx.Interface.ISelection {
    
    private string nameField;
    
    private int numberField;
    
    private bool numberFieldSpecified;

    public bool IsAddItem
    {
        get { return false; }
    }

    [XmlAttribute]
    public string Unit
    {
        get
        {
            return "";
        }
    }
    [System.Xml.Serialization.XmlAttribute()]
    public bool IsUnitAvailable
    {
        get
        {
            return false;
        }
    }
    
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int Number {
        get {
            return this.numberField;
        }
        set {
            this.numberField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool NumberSpecified {
        get {
            return this.numberFieldSpecified;
        }
        set {
            this.numberFieldSpecified = value;
        }
    }
    [System.Xml.Serialization.XmlIgnore]
    public int ValueID => this.Number;

    [System.Xml.Serialization.XmlIgnore]
    public int O2Ref { get; set; }
}
