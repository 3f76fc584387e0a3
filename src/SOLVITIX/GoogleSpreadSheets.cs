/*
 * Downloads one sheet of a Google Sheets document as CSV text through a coroutine on this
 * singleton. Download hands the text to a callback. DownloadFile instead writes it as UTF-8 to a
 * file under the persistent data path and then calls the result callback. Request errors go only
 * to the error callback, and in that case no file is written.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;
using System.IO;
using UnityEngine.Networking;

namespace SOLVITIX {
    [ExecuteInEditMode]
    public class GoogleSpreadSheets : Singleton<GoogleSpreadSheets> {
        /// <summary>
        /// StartDownload passes the document key as both the first and second format arguments, and
        /// the sheet gid as the third.
        /// </summary>
        private const string DOWNLOAD_URL = "https://docs.google.com/spreadsheets/d/{0}/export?format=csv&id={1}&gid={2}";

        public void DownloadFile(string _key, string _gid, string _filename, Action _onResult, Action<string> _onError)
        {
            Download(_key, _gid, (string _text) => {
                File.WriteAllText(Application.persistentDataPath + "/" + _filename, _text, Encoding.UTF8);

                if(_onResult != null)
                    _onResult();
            }, _onError);
        }

        public void Download(string _key, string _gid, Action<string> _onResult, Action<string> _onError)
        {
            StartCoroutine(StartDownload(_key, _gid, _onResult, _onError));
        }

        private IEnumerator StartDownload(string _key, string _gid, Action<string> _onResult, Action<string> _onError)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(string.Format(DOWNLOAD_URL, _key, _key, _gid)))
            {
                yield return www.Send();

                if(www != null)
                    if(string.IsNullOrEmpty(www.error))
                    {
                        if (_onResult != null)
                            _onResult(www.downloadHandler.text);
                    }
                    else
                    {
                        if(_onError != null)
                            _onError(www.error);
                    }
            }
        }
    }
}
