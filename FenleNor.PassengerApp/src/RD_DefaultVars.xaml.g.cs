using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

#pragma warning disable 1591

namespace __XamlGeneratedCode__ {
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("RD_DefaultVars.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class __Type4e8c8a1a6d544ade9dbb9100bdd37805 : global::Xamarin.Forms.ResourceDictionary {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        public __Type4e8c8a1a6d544ade9dbb9100bdd37805() {
            this.InitializeComponent();
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery{AssemblyName = typeof(__Type4e8c8a1a6d544ade9dbb9100bdd37805).GetTypeInfo().Assembly.GetName() , ResourcePath = "RD_DefaultVars.xaml", Instance = this})) {
                this.__InitComponentRuntime();
                return;
            }
            if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null) {
                this.__InitComponentRuntime();
                return;
            }
            global::__XamlGeneratedCode__.__Type4e8c8a1a6d544ade9dbb9100bdd37805 __RootDictionary = this;
            global::Xamarin.Forms.Internals.NameScope __namescope = new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__RootDictionary, new global::System.Uri("RD_DefaultVars.xaml" + ";assembly=" + "IxveRa.Solutions", global::System.UriKind.RelativeOrAbsolute), 3, 2);
        }
        
        private void __InitComponentRuntime() {
            this.LoadFromXaml(typeof(__Type4e8c8a1a6d544ade9dbb9100bdd37805));
        }
    }
}
