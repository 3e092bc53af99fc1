using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

#pragma warning disable 1591

namespace __XamlGeneratedCode__ {
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("RD_CompanyStyles.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class __Type12e73bd56e424dbb990a23b94a4b61e0 : global::Xamarin.Forms.ResourceDictionary {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        public __Type12e73bd56e424dbb990a23b94a4b61e0() {
            this.InitializeComponent();
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery{AssemblyName = typeof(__Type12e73bd56e424dbb990a23b94a4b61e0).GetTypeInfo().Assembly.GetName() , ResourcePath = "RD_CompanyStyles.xaml", Instance = this})) {
                this.__InitComponentRuntime();
                return;
            }
            if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null) {
                this.__InitComponentRuntime();
                return;
            }
            global::Xamarin.Forms.ResourceDictionary __ResourceDictionary3 = new global::Xamarin.Forms.ResourceDictionary();
            global::Xamarin.Forms.ResourceDictionary __ResourceDictionary7 = new global::Xamarin.Forms.ResourceDictionary();
            global::__XamlGeneratedCode__.__Type12e73bd56e424dbb990a23b94a4b61e0 __RootDictionary = this;
            global::Xamarin.Forms.Internals.NameScope __namescope = new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.ResourceDictionary __ResourceDictionary4 = __ResourceDictionary3;
            global::System.Uri __ResourceDictionary4_Source_Uri;
            __ResourceDictionary3.SetAndLoadSource(__ResourceDictionary4_Source_Uri = new global::System.Uri("RD_DefaultVars.xaml", global::System.UriKind.RelativeOrAbsolute), "RD_DefaultVars.xaml", typeof(__Type12e73bd56e424dbb990a23b94a4b61e0).GetTypeInfo().Assembly, new global::Xamarin.Forms.Xaml.XmlLineInfo(8, 29));
            __ResourceDictionary4.Source = __ResourceDictionary4_Source_Uri;
            __RootDictionary.MergedDictionaries.Add(__ResourceDictionary3);
            global::Xamarin.Forms.ResourceDictionary __ResourceDictionary8 = __ResourceDictionary7;
            global::System.Uri __ResourceDictionary8_Source_Uri;
            __ResourceDictionary7.SetAndLoadSource(__ResourceDictionary8_Source_Uri = new global::System.Uri("RD_CompanyVars.xaml", global::System.UriKind.RelativeOrAbsolute), "RD_CompanyVars.xaml", typeof(__Type12e73bd56e424dbb990a23b94a4b61e0).GetTypeInfo().Assembly, new global::Xamarin.Forms.Xaml.XmlLineInfo(9, 29));
            __ResourceDictionary8.Source = __ResourceDictionary8_Source_Uri;
            __RootDictionary.MergedDictionaries.Add(__ResourceDictionary7);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__RootDictionary, new global::System.Uri("RD_CompanyStyles.xaml" + ";assembly=" + "IxveRa.Solutions", global::System.UriKind.RelativeOrAbsolute), 3, 2);
        }
        
        private void __InitComponentRuntime() {
            this.LoadFromXaml(typeof(__Type12e73bd56e424dbb990a23b94a4b61e0));
        }
    }
}
