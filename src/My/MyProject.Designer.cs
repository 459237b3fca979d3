namespace WindowsApplication1.My
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.ApplicationServices;
    using Microsoft.VisualBasic.CompilerServices;

    [
    GeneratedCodeAttribute("MyTemplate", "10.0.0.0"),
    HideModuleName(),
    StandardModule()
    ]
    internal sealed class MyProject
    {
        [
        HelpKeywordAttribute("My.Computer"),
        DebuggerHidden()
        ]
        internal static global::WindowsApplication1.My.MyComputer Computer
        {
            get
            {
                return m_ComputerObjectProvider.GetInstance;
            }
        }
        #region " Helpers "

        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly static ThreadSafeObjectProvider<global::WindowsApplication1.My.MyComputer> m_ComputerObjectProvider = new ThreadSafeObjectProvider<global::WindowsApplication1.My.MyComputer>();

        [
        HelpKeywordAttribute("My.Application"),
        DebuggerHidden()
        ]
        internal static global::WindowsApplication1.My.MyApplication Application
        {
            get
            {
                return m_AppObjectProvider.GetInstance;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly static ThreadSafeObjectProvider<global::WindowsApplication1.My.MyApplication> m_AppObjectProvider = new ThreadSafeObjectProvider<global::WindowsApplication1.My.MyApplication>();

        [
        HelpKeywordAttribute("My.User"),
        DebuggerHidden()
        ]
        internal static User User
        {
            get
            {
                return m_UserObjectProvider.GetInstance;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly static ThreadSafeObjectProvider<User> m_UserObjectProvider = new ThreadSafeObjectProvider<User>();

        [
        HelpKeywordAttribute("My.Forms"),
        DebuggerHidden()
        ]
        internal static global::WindowsApplication1.My.MyProject.MyForms Forms
        {
            get
            {
                return m_MyFormsObjectProvider.GetInstance;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private static ThreadSafeObjectProvider<global::WindowsApplication1.My.MyProject.MyForms> m_MyFormsObjectProvider = new ThreadSafeObjectProvider<global::WindowsApplication1.My.MyProject.MyForms>();

        [EditorBrowsable(EditorBrowsableState.Never)]
        [MyGroupCollection("System.Windows.Forms.Form", "Create__Instance__", "Dispose__Instance__", "My.MyProject.Forms")]
        sealed internal class MyForms
        {
            public global::WindowsApplication1.Form1 m_Form1;

            public global::WindowsApplication1.Form1 Form1
            {
                get
                {
                    this.m_Form1 = Create__Instance__(this.m_Form1);
                    return this.m_Form1;
                }
                set
                {
                    if (value == this.m_Form1)
                        return;
                    if (value != null)
                    {
                        throw new ArgumentException("Property can only be set to Nothing");
                    }
                    this.Dispose__Instance__(ref this.m_Form1);
                }
            }

            [DebuggerHidden()]
            private static T Create__Instance__<T>(T Instance) where T : Form, new()
            {
                if (Instance is null || Instance.IsDisposed)
                {
                    if (MyForms.m_FormBeingCreated is object)
                    {
                        if (MyForms.m_FormBeingCreated.ContainsKey(typeof(T)))
                        {
                            throw new InvalidOperationException(Utils.GetResourceString("WinForms_RecursiveFormCreate"));
                        }
                    }
                    else
                    {
                        MyForms.m_FormBeingCreated = new System.Collections.Hashtable();
                    }
                    MyForms.m_FormBeingCreated.Add(typeof(T), null);
                    try
                    {
                        return new T();
                    }
                    catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException is object)
                    {
                        ProjectData.SetProjectError(ex);
                        string resourceString = Utils.GetResourceString("WinForms_SeeInnerException", ex.InnerException.Message);
                        throw new InvalidOperationException(resourceString, ex.InnerException);
                    }
                    finally
                    {
                        MyForms.m_FormBeingCreated.Remove(typeof(T));
                    }
                }

                return Instance;
            }

            [DebuggerHidden()]
            private void Dispose__Instance__<T>(ref T instance) where T : Form
            {
                instance.Dispose();
                instance = null;
            }

            [DebuggerHidden()]
            [EditorBrowsable(EditorBrowsableState.Never)]
            public MyForms() : base()
            {
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Equals(object o) => base.Equals(RuntimeHelpers.GetObjectValue(o));

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override int GetHashCode() => base.GetHashCode();

            [EditorBrowsable(EditorBrowsableState.Never)]
            internal new Type GetType() => typeof(global::WindowsApplication1.My.MyProject.MyForms);

            [EditorBrowsable(EditorBrowsableState.Never)]
            public override string ToString() => base.ToString();

            [ThreadStatic]
            private static System.Collections.Hashtable m_FormBeingCreated;
        }

        [
        HelpKeywordAttribute("My.WebServices"),
        DebuggerHidden()
        ]
        internal static global::WindowsApplication1.My.MyProject.MyWebServices WebServices
        {
            get
            {
                return m_MyWebServicesObjectProvider.GetInstance;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly static ThreadSafeObjectProvider<global::WindowsApplication1.My.MyProject.MyWebServices> m_MyWebServicesObjectProvider = new ThreadSafeObjectProvider<global::WindowsApplication1.My.MyProject.MyWebServices>();

        [EditorBrowsable(EditorBrowsableState.Never)]
        [MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
        sealed internal class MyWebServices
        {

            [EditorBrowsable(EditorBrowsableState.Never)]
            [DebuggerHidden()]
            public override bool Equals(object o) => base.Equals(RuntimeHelpers.GetObjectValue(o));

            [EditorBrowsable(EditorBrowsableState.Never)]
            [DebuggerHidden()]
            public override int GetHashCode() => base.GetHashCode();

            [EditorBrowsable(EditorBrowsableState.Never)]
            [DebuggerHidden()]
            internal new Type GetType() => typeof(global::WindowsApplication1.My.MyProject.MyWebServices);

            [EditorBrowsable(EditorBrowsableState.Never)]
            [DebuggerHidden()]
            public override string ToString() => base.ToString();

            [DebuggerHidden()]
            private static T Create__Instance__<T>(T instance) where T : new()
            {
                if (instance is null)
                {
                    return new T();
                }

                return instance;
            }

            [DebuggerHidden()]
            private void Dispose__Instance__<T>(ref T instance)
            {
                instance = default;
            }

            [DebuggerHidden()]
            [EditorBrowsable(EditorBrowsableState.Never)]
            public MyWebServices() : base()
            {
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ComVisible(false)]
        sealed internal class ThreadSafeObjectProvider<T> where T : new()
        {
            [ThreadStatic]
            private static T m_ThreadStaticValue;

            internal T GetInstance
            {
                [DebuggerHidden()]
                get
                {
                    if (m_ThreadStaticValue is null)
                    {
                        m_ThreadStaticValue = new T();
                    }

                    return m_ThreadStaticValue;
                }
            }

            [DebuggerHidden()]
            [EditorBrowsable(EditorBrowsableState.Never)]
            public ThreadSafeObjectProvider() : base()
            {
            }
        }

        #endregion

    }
}
