using System.Collections;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using UnityEngine;

namespace Quarafen.Internal {
	public class BackgroundLoad {
		private Thread _loadThread;
		private string _videoUrl;
		private string _assetMd5;
		private System.Action<string> _completeCallback;
		private System.Action _errorCallback;
		private WebClient _client;

		public BackgroundLoad() {
			this._client = new WebClient();
		}

		//bytes received
		public long bytesReceived {
			get;
			private set;
		}
		//size of file in bytes
		public long totalBytesToReceive {
			get;
			private set;
		}
		//fraction of the file loaded
		public float loadProgress {
			get;
			private set;
		}

		public void StartLoad(string videoUrl, System.Action<string> completeCallback, System.Action errorCallback) {
			#if UNITY_WSA // no support for WSA .NET Framework version
			return;
			#endif

			_loadThread =  new Thread(StartLoadThread);

			bytesReceived = 0;
			totalBytesToReceive = 0;

			_videoUrl = videoUrl;
			_assetMd5 = QuarafenUtils.GetMd5Hash(videoUrl);
			_completeCallback = completeCallback;
			_errorCallback = errorCallback;

			var fileLocation = FileManager.GetFileLocation(_assetMd5);
			if(fileLocation != null) {
				QuarafenLogger.LogDebug(string.Format("Ad [{0}] already exists in cache, no need to download.", videoUrl));
				completeCallback(fileLocation);
			}
			else {
				QuarafenLogger.LogDebug(string.Format("Ad [{0}] not found in cache, starting download.", videoUrl));
				_loadThread.Start();
			}
		}

		void StartLoadThread() {
			QuarafenLogger.LogDebug(string.Format("StartLoadThread() : url = {0}", _videoUrl));
			NetLoad(_videoUrl);
		}

		public void Stop() {
			#if UNITY_WSA // no support for WSA .NET Framework version
			return;
			#endif

			if(_loadThread.IsAlive) {
				while(_loadThread.IsAlive) {
				}
			}
			_loadThread = null;
		}

		private void NetLoad(string url) {
			#if UNITY_WSA // no support for WSA .NET Framework version
			return;
			#endif

			ServicePointManager.ServerCertificateValidationCallback += MyRemoteCertificateValidationCallback;

			try {
				if(url.IndexOf("http") == -1) {
					url = string.Format("http://{0}", url);
				}
				var uri = new System.Uri(url);
				_client.DownloadProgressChanged += HandleProgressChanged;
				_client.DownloadDataCompleted += HandleFileDownloadComplete;
				_client.DownloadDataAsync(uri);	
				while(_client.IsBusy) {
				}
				_client.Dispose();
			}
			catch(System.Exception e) {
				QuarafenLogger.LogError("Error in NetLoad: " + e.Message);
				_errorCallback();
			}
		}

		private void HandleProgressChanged(object sender, DownloadProgressChangedEventArgs args) {
			bytesReceived = args.BytesReceived;
			totalBytesToReceive = args.TotalBytesToReceive;
			loadProgress = (float)bytesReceived / totalBytesToReceive;
		}

		private void HandleFileDownloadComplete(object sender, DownloadDataCompletedEventArgs args) {
			_client.DownloadProgressChanged -= HandleProgressChanged;
			_client.DownloadDataCompleted -= HandleFileDownloadComplete;
			if(args.Error == null && args.Result != null) {
				QuarafenLogger.LogDebug("Ad download completed: " + args.Result.Length + " bytes loaded");
			}
			else {
				QuarafenLogger.LogWarning("Interstitial Download Error: " + args.Error.Message);

				var errorStr = "Interstitial Download Error: " + args.Error.Message;
				if(args.Error.Data.Count > 0) {
					errorStr += "Extra details:";
					foreach(System.Collections.DictionaryEntry de in args.Error.Data) {
						errorStr += string.Format("Key: {0,-20}  Value: {1}", de.Key.ToString(), de.Value);
					}
				}
				QuarafenLogger.LogError(errorStr);

				_errorCallback();
				return;
			}

			var assetData = args.Result;
			string fileLocation = null;
			if(assetData.Length == 0) {
				QuarafenLogger.LogError("File downloaded with no data.");
				_errorCallback();
			}
			else {
				fileLocation = FileManager.WriteAdToFile(_assetMd5, assetData, _errorCallback);
			}

			if(fileLocation != null) {
				_completeCallback(fileLocation);
			}
		}

		public bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
			return sslPolicyErrors == SslPolicyErrors.None;
		}
	}
}
