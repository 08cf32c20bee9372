namespace AllShareTrayAgent.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AllShareTrayAgent.Resources.Res", typeof(Res).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ATA_BUTTON_AgentOffNow {
            get {
                return ResourceManager.GetString("ATA_BUTTON_AgentOffNow", resourceCulture);
            }
        }
        
        internal static string ATA_BUTTON_CANCEL {
            get {
                return ResourceManager.GetString("ATA_BUTTON_CANCEL", resourceCulture);
            }
        }
        
        internal static string ATA_BUTTON_NO {
            get {
                return ResourceManager.GetString("ATA_BUTTON_NO", resourceCulture);
            }
        }
        
        internal static string ATA_BUTTON_YES {
            get {
                return ResourceManager.GetString("ATA_BUTTON_YES", resourceCulture);
            }
        }
        
        internal static string ATA_CTX_AgentOff {
            get {
                return ResourceManager.GetString("ATA_CTX_AgentOff", resourceCulture);
            }
        }
        
        internal static string ATA_CTX_RunAllShare {
            get {
                return ResourceManager.GetString("ATA_CTX_RunAllShare", resourceCulture);
            }
        }
        
        internal static string ATA_CTX_ServerStart {
            get {
                return ResourceManager.GetString("ATA_CTX_ServerStart", resourceCulture);
            }
        }
        
        internal static string ATA_CTX_ServerStop {
            get {
                return ResourceManager.GetString("ATA_CTX_ServerStop", resourceCulture);
            }
        }
        
        internal static string ATA_CTX_SystemOff {
            get {
                return ResourceManager.GetString("ATA_CTX_SystemOff", resourceCulture);
            }
        }
        
        internal static string ATA_MSG_AgentOffCheckBackup {
            get {
                return ResourceManager.GetString("ATA_MSG_AgentOffCheckBackup", resourceCulture);
            }
        }
        
        internal static string ATA_MSG_AgentOffInfo {
            get {
                return ResourceManager.GetString("ATA_MSG_AgentOffInfo", resourceCulture);
            }
        }
        
        internal static string ATA_MSG_AgentOffInfoWBackup {
            get {
                return ResourceManager.GetString("ATA_MSG_AgentOffInfoWBackup", resourceCulture);
            }
        }
        
        internal static string ATA_MSG_AgentOffQuestion {
            get {
                return ResourceManager.GetString("ATA_MSG_AgentOffQuestion", resourceCulture);
            }
        }
        
        internal static string ATA_MSG_SytemOff {
            get {
                return ResourceManager.GetString("ATA_MSG_SytemOff", resourceCulture);
            }
        }
        
        internal static string ATA_TITLE_AgentOff {
            get {
                return ResourceManager.GetString("ATA_TITLE_AgentOff", resourceCulture);
            }
        }
        
        internal static string ATA_TP_BackupCompleted {
            get {
                return ResourceManager.GetString("ATA_TP_BackupCompleted", resourceCulture);
            }
        }
        
        internal static string ATA_TP_DmcConnected {
            get {
                return ResourceManager.GetString("ATA_TP_DmcConnected", resourceCulture);
            }
        }
        
        internal static string ATA_TP_DmcManagement {
            get {
                return ResourceManager.GetString("ATA_TP_DmcManagement", resourceCulture);
            }
        }
        
        internal static string ATA_TP_OnAutoBackup {
            get {
                return ResourceManager.GetString("ATA_TP_OnAutoBackup", resourceCulture);
            }
        }
    }
}
