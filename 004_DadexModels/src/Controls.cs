using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public partial class Controls {
    
    private ControlsControl[] controlField;
    
    [System.Xml.Serialization.XmlElementAttribute("Control")]
    public ControlsControl[] Control {
        get {
            return this.controlField;
        }
        set {
            this.controlField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class ControlsControl :SELROVIA.DADEx.Interface.ISelection {
    private bool isAvailable;
    
    private string idField;
    
    private string nameField;
    
    private string referenceValueField;
    
    private int numberField;
    
    private bool numberFieldSpecified;
    public bool IsAvailable
    {
        get
        {
            return this.isAvailable;
        }
        set
        {
            this.isAvailable = value;
        }
    }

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
    public bool  IsUnitAvailable
    {
        get
        {
            return false;
        }
    }

    public string Id {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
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
    
    public string ReferenceValue {
        get {
            return this.referenceValueField;
        }
        set {
            this.referenceValueField = value;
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
    [System.Xml.Serialization.XmlIgnore]
    public bool IsO2RefAvailable
    {
        get
        {
            return (Number != 7 && Number!=2);
        }
    }
}
