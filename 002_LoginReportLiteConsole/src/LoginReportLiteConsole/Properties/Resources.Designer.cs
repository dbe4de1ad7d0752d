namespace LoginReportLiteConsole.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LoginReportLiteConsole.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースに対し、
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///  『設定ファイルが存在しません』に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string ERROR_CONFIG_NOT_EXIST {
            get {
                return ResourceManager.GetString("ERROR_CONFIG_NOT_EXIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   『Login Report Lite サービスの開始に失敗しました』に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string ERROR_SERVICE_START {
            get {
                return ResourceManager.GetString("ERROR_SERVICE_START", resourceCulture);
            }
        }
        
        /// <summary>
        ///   『Login Report Lite サービスの停止に失敗しました』に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string ERROR_SERVICE_STOP {
            get {
                return ResourceManager.GetString("ERROR_SERVICE_STOP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   『メール設定の変更に失敗しました』に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string ERROR_UPDATE_CONFIG_MAIL {
            get {
                return ResourceManager.GetString("ERROR_UPDATE_CONFIG_MAIL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   『通知設定の変更に失敗しました』に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string ERROR_UPDATE_CONFIG_NOTIFICATION {
            get {
                return ResourceManager.GetString("ERROR_UPDATE_CONFIG_NOTIFICATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///  『Login Report Lite サービスを開始しました』に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string SUCCESS_SERVICE_START {
            get {
                return ResourceManager.GetString("SUCCESS_SERVICE_START", resourceCulture);
            }
        }
        
        /// <summary>
        ///   『Login Report Lite サービスを停止しました』に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string SUCCESS_SERVICE_STOP {
            get {
                return ResourceManager.GetString("SUCCESS_SERVICE_STOP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   『メール設定を変更しました』に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string SUCCESS_UPDATE_CONFIG_MAIL {
            get {
                return ResourceManager.GetString("SUCCESS_UPDATE_CONFIG_MAIL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   『通知設定を変更しました。(再起動すると変更後の設定が反映されます。)』に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string SUCCESS_UPDATE_CONFIG_NOTIFICATION {
            get {
                return ResourceManager.GetString("SUCCESS_UPDATE_CONFIG_NOTIFICATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   『Error』に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string TITLE_ERROR {
            get {
                return ResourceManager.GetString("TITLE_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   『Information』に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string TITLE_INFO {
            get {
                return ResourceManager.GetString("TITLE_INFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   『Warning』に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string TITLE_WARNING {
            get {
                return ResourceManager.GetString("TITLE_WARNING", resourceCulture);
            }
        }
    }
}
