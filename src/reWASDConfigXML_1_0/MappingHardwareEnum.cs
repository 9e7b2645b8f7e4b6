namespace reWASDConfigXML_1_0
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    public enum MappingHardwareEnum {
        REWASD_NONE,
        
        REWASD_UNMAPPED,
        
        REWASD_MENU,
        
        REWASD_VIEW,
        
        REWASD_A,
        
        REWASD_B,
        
        REWASD_X,
        
        REWASD_Y,
        
        REWASD_DPAD_UP,
        
        REWASD_DPAD_DOWN,
        
        REWASD_DPAD_LEFT,
        
        REWASD_DPAD_RIGHT,
        
        REWASD_LEFT_SHOULDER,
        
        REWASD_RIGHT_SHOULDER,
        
        REWASD_LEFT_THUMBSTICK,
        
        REWASD_RIGHT_THUMBSTICK,
        
        REWASD_LEFT_TRIGGER,
        
        REWASD_RIGHT_TRIGGER,
    }
}
