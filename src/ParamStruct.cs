using System.Xml.Serialization;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="ParamStruct.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="ParamStruct.xsd", IsNullable=false)]
public partial class ParamStruct {
    
    private InverterSaveProperty saveParameterListField;
    
    /// <remarks/>
    public InverterSaveProperty SaveParameterList {
        get {
            return this.saveParameterListField;
        }
        set {
            this.saveParameterListField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="ParamStruct.xsd")]
public partial class InverterSaveProperty {
    
    private int inverterFamilyField;
    
    private int inverterCodeField;
    
    private int inverterVersionField;
    
    private int inverterFileVersionField;
    
    private string inverterNameField;
    
    private ParamSaveProperty[] itemsField;
    
    /// <remarks/>
    public int InverterFamily {
        get {
            return this.inverterFamilyField;
        }
        set {
            this.inverterFamilyField = value;
        }
    }
    
    /// <remarks/>
    public int InverterCode {
        get {
            return this.inverterCodeField;
        }
        set {
            this.inverterCodeField = value;
        }
    }
    
    /// <remarks/>
    public int InverterVersion {
        get {
            return this.inverterVersionField;
        }
        set {
            this.inverterVersionField = value;
        }
    }
    
    /// <remarks/>
    public int InverterFileVersion {
        get {
            return this.inverterFileVersionField;
        }
        set {
            this.inverterFileVersionField = value;
        }
    }

    public string InverterName
    {
        get { return this.inverterNameField; }
        set {  this.inverterNameField = value; }
    }
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Param")]
    public ParamSaveProperty[] Items {
        get {
            return this.itemsField;
        }
        set {
            this.itemsField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="ParamStruct.xsd")]
public partial class ParamSaveProperty {
    
    private string groupNumField;

    private int paramNumField;

    private int currentValueField;

    private int defValueField;

    private int maxValueField;

    private int minValueField;

    private string unitsField;

    private byte decimalPlaceField;
    
    private bool isSignField;              //This parameter is sign parameter or not
    /// <remarks/>
    public string groupNum {
        get {
            return this.groupNumField;
        }
        set {
            this.groupNumField = value;
        }
    }
    
    /// <remarks/>
    public int paramNum {
        get {
            return this.paramNumField;
        }
        set {
            this.paramNumField = value;
        }
    }
    
    /// <remarks/>
    public int currentValue {
        get {
            return this.currentValueField;
        }
        set {
            this.currentValueField = value;
        }
    }

    /// <remarks/>
    public int defValue
    {
        get
        {
            return this.defValueField;
        }
        set
        {
            this.defValueField = value;
        }
    }

    /// <remarks/>
    public int maxValue {
        get {
            return this.maxValueField;
        }
        set {
            this.maxValueField = value;
        }
    }
    
    /// <remarks/>
    public int minValue {
        get {
            return this.minValueField;
        }
        set {
            this.minValueField = value;
        }
    }
    
    /// <remarks/>
    public string units {
        get {
            return this.unitsField;
        }
        set {
            this.unitsField = value;
        }
    }

    /// <remarks/>
    public byte decimalPlace
    {
        get
        {
            return this.decimalPlaceField;
        }
        set
        {
            this.decimalPlaceField = value;
        }
    }

    /// <remarks/>
    public bool isSign
    {
        get
        {
            return this.isSignField;
        }
        set
        {
            this.isSignField = value;
        }
    }
}
