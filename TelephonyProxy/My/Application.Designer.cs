namespace TelephonyProxy.My {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Diagnostics;
    
    
    [GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    internal class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.ApplicationBase {
        
        [DebuggerNonUserCode()]
        public MyApplication() {
        }
    }
    
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    [GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    internal class MyComputer : global::Microsoft.VisualBasic.Devices.Computer {
        
        [DebuggerHidden()]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public MyComputer() {
        }
    }
    
    [GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    [global::Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute()]
    [global::Microsoft.VisualBasic.HideModuleNameAttribute()]
    internal sealed class MyProject {
        
        private static readonly ThreadSafeObjectProvider<MyComputer> m_ComputerObjectProvider = new ThreadSafeObjectProvider<MyComputer>();
        
        private static readonly ThreadSafeObjectProvider<MyApplication> m_AppObjectProvider = new ThreadSafeObjectProvider<MyApplication>();
        
        private static readonly ThreadSafeObjectProvider<global::Microsoft.VisualBasic.ApplicationServices.User> m_UserObjectProvider = new ThreadSafeObjectProvider<global::Microsoft.VisualBasic.ApplicationServices.User>();
        
        private static readonly ThreadSafeObjectProvider<MyWebServices> m_MyWebServicesObjectProvider = new ThreadSafeObjectProvider<MyWebServices>();
        
        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Computer")]
        internal static MyComputer Computer {
            [DebuggerHidden()]
            get {
                return MyProject.m_ComputerObjectProvider.GetInstance;
            }
        }
        
        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Application")]
        internal static MyApplication Application {
            [DebuggerHidden()]
            get {
                return MyProject.m_AppObjectProvider.GetInstance;
            }
        }
        
        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.User")]
        internal static global::Microsoft.VisualBasic.ApplicationServices.User User {
            [DebuggerHidden()]
            get {
                return MyProject.m_UserObjectProvider.GetInstance;
            }
        }
        
        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.WebServices")]
        internal static MyWebServices WebServices {
            [DebuggerHidden()]
            get {
                return MyProject.m_MyWebServicesObjectProvider.GetInstance;
            }
        }
        
        [global::Microsoft.VisualBasic.MyGroupCollectionAttribute("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        internal sealed class MyWebServices {
            
            [DebuggerHidden()]
            [EditorBrowsableAttribute(EditorBrowsableState.Never)]
            public override bool Equals(object o) {
                return base.Equals(RuntimeHelpers.GetObjectValue(o));
            }
            
            [DebuggerHidden()]
            [EditorBrowsableAttribute(EditorBrowsableState.Never)]
            public override int GetHashCode() {
                return base.GetHashCode();
            }
            
            [DebuggerHidden()]
            [EditorBrowsableAttribute(EditorBrowsableState.Never)]
            internal new System.Type GetType() {
                return typeof(MyWebServices);
            }
            
            [DebuggerHidden()]
            [EditorBrowsableAttribute(EditorBrowsableState.Never)]
            public override string ToString() {
                return base.ToString();
            }
            
            [DebuggerHidden()]
            private static T Create__Instance__<T>(T instance)
                where T: new() {
                if ((instance == null)) {
                    return new T();
                }
                else {
                    return instance;
                }
            }
            
            [DebuggerHidden()]
            private void Dispose__Instance__<T>(ref T instance) {
                instance = default(T);
            }
            
            [DebuggerHidden()]
            [EditorBrowsableAttribute(EditorBrowsableState.Never)]
            public MyWebServices() {
            }
        }
        
        [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        internal sealed class ThreadSafeObjectProvider<T>
            where T: new() {
            
            private readonly global::Microsoft.VisualBasic.MyServices.Internal.ContextValue<T> m_Context;
            
            internal T GetInstance {
                [DebuggerHidden()]
                get {
                    T value = this.m_Context.Value;
                    if ((value == null)) {
                        value = new T();
                        this.m_Context.Value = value;
                    }
                    return value;
                }
            }
            
            [EditorBrowsableAttribute(EditorBrowsableState.Never)]
            [DebuggerHidden()]
            public ThreadSafeObjectProvider() {
                this.m_Context = new global::Microsoft.VisualBasic.MyServices.Internal.ContextValue<T>();
            }
        }
    }
}
