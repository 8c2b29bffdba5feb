/*
 * Zips the persistent data folder into a timestamped archive inside a per-player upload folder. It
 * then sends each archive waiting there to a server, one at a time, as a multipart form that also
 * carries the player id, build version and serialized game state. UploadData is the entry point:
 * after a busy check and a menu check it asks for confirmation and creates a GameObject holding
 * this component, whose Start opens a progress dialog and begins zipping. Upload runs as a
 * coroutine; on success it deletes the sent archive and chains UploadNext, so archives left by
 * earlier unfinished runs are sent as well. Closing the dialog destroys the component, which ends
 * the busy state.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;
using TMPro;

public class DataUploader : MonoBehaviour
{

    /// <summary>
    /// Handler attached to the retry after a failed request; it is built with the upload URL's host
    /// and reset to null once a response parses as JSON.
    /// </summary>
    private CertificateResque certificateResque;

    public static bool useLocalServer = false;
    public static string localServerUrl = "http://192.168.0.100";
    /// <summary>
    /// True while any DataUploader exists, inactive ones included; the object lives from the
    /// confirmation in UploadData until the dialog callback destroys it.
    /// </summary>
    public static bool isBusy { get{ return FindObjectOfType<DataUploader>(true); } }
    public static bool canUpload { get { return !isBusy && MenuMiniGame.isOnTop; } }

    string fileToUpload;
    ConfirmDialog dialog;


    // Start is called before the first frame update
    void Start ()
    {
        // Closing this dialog is the only path that destroys the uploader; both buttons start
        // hidden, so it cannot be dismissed until OnDone reveals OK.
        dialog = ConfirmDialog.Show("Zipping", (b) => {
            Destroy(gameObject);
        });
        dialog.btnCancel.gameObject.SetActive(false);
        dialog.btnOk.gameObject.SetActive(false);

        ZipAndUpload();
    }

    /// <summary>
    /// Final step of a run: shows the message and reveals OK, whose press closes the dialog and
    /// destroys this object.
    /// </summary>
    void OnDone(string resultMsg)
    {
        Debug.Log(resultMsg);
        dialog.btnOk.gameObject.SetActive(true);
        dialog.infoText.text = resultMsg;
    }

    /// <summary>
    /// Created on first access, so listing the folder never meets a missing directory.
    /// </summary>
    string uploadDir { get {
        string dir = Application.persistentDataPath + "/upload" + GameState.GetPlayerId()+"/";
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        return dir;
    } }

    void TryDelete(string file)
    {
            try
            {
                File.Delete(file);
            }
            catch (Exception e)
            {
                Debug.LogError("Deleting:" + e);
            }
    }

    /// <summary>
    /// Returns every file in the folder, not only zips; UploadNext takes the first entry.
    /// </summary>
    string[] GetZipsInUpload()
    {
        return Directory.GetFiles(uploadDir);
    }

    void ZipAndUpload()
    {
        try
        {
            // The millisecond timestamp gives each run its own archive, so unsent archives from
            // earlier runs stay beside the new one.
            string zipFileName = uploadDir + GameState.GetPlayerId() + "_" + Utils.currentTimeMillis + ".zip";

            if (File.Exists(zipFileName))
            {
                File.Delete(zipFileName);
            }

            ZipFile.CreateFromDirectory(Paths.persistentData, zipFileName);

            // After zipping, logs are deleted except those a live LogManager still writes, so open
            // files are left alone and sent logs are not sent again.
            var logFilesInUse = LogManager.GetFilesInUse();
            foreach (string file in Utils.GetFullFileNames(Paths.log))
            {
                if (!logFilesInUse.Contains(file))
                {
                    TryDelete(file);
                }
            }
            // Taken once so the progress text counts against a fixed total.
            initialZipCntInUpload = GetZipsInUpload().Length;
            UploadNext();
        }
        catch (Exception e)
        {
            OnDone(GameControl.language.uploadError + "\n" + e.Message);
        }
    }

    int initialZipCntInUpload = 0;

    string uploadProgressText="";
    /// <summary>
    /// Starts the coroutine for the first file still waiting; returns false when the folder is
    /// empty, which tells the caller the chain has ended.
    /// </summary>
    bool UploadNext()
    {
        string[] fileNames = GetZipsInUpload();
        if (fileNames.Length > 0)
        {
            // Example: 3 files at start with 3 left shows "Uploading 0/3"; after one is sent and
            // deleted it shows "1/3".
            uploadProgressText = "Uploading " + (initialZipCntInUpload - fileNames.Length) + "/" + initialZipCntInUpload + "";

            fileToUpload = fileNames[0];
            StartCoroutine(Upload());
            return true;
        }

        return false;
    }

    // Upload Files
    IEnumerator Upload()
    {
        dialog.infoText.text = uploadProgressText;

        // Create a Web Form
        var form = new List<IMultipartFormSection>();
        form.Add(new MultipartFormDataSection("playerId", GameState.GetPlayerId()));
        form.Add(new MultipartFormDataSection("buildVersion", BuildUtils.instance.buildVersion));

        var gameStateBlob = JsonUtility.ToJson(GameState.instance);
        form.Add(new MultipartFormDataSection("gamestate", gameStateBlob));
        // The whole archive is read into memory and sent as the dataFile part.
        form.Add(new MultipartFormFileSection("dataFile", File.ReadAllBytes(fileToUpload)));

        string url = (useLocalServer?localServerUrl:"https://uploads.example") + "/upload.php";
        var www = UnityWebRequest.Post(url, form);
        if (certificateResque != null)
        {
            www.certificateHandler = certificateResque;
        }

        yield return www.SendWebRequest();

        // Becomes false when another upload has been chained, so OnDone runs only for the last
        // result.
        bool keepDialogOpen = true;

        string resultMsg;
        if (www.result != UnityWebRequest.Result.Success)
        {
            resultMsg = GameControl.language.uploadError;
            Debug.LogError(www.result);
            Debug.LogError(www.error);

            // Only the first failure retries: it creates a handler for the URL's host and resends
            // the same first file; a failure with the handler already set goes to OnDone.
            if (certificateResque == null)
            {
                keepDialogOpen = false;
                certificateResque = new CertificateResque { host = new Uri(url).Host };
                // If failed, check the certificate with CertificateResque next time.
                UploadNext();
            }
        }
        else
        {
            Debug.Log("Form upload complete!");

            // The raw body is what the dialog shows if it does not parse as UploadResult.
            var json = System.Text.Encoding.UTF8.GetString(www.downloadHandler.data);
            resultMsg = json;
            try
            {
                UploadResult result = UnityEngine.JsonUtility.FromJson<UploadResult>(json);
                resultMsg = result.msg;
                if (result.success)
                {
                    TryDelete(fileToUpload);
                    // When nothing is left, UploadNext returns false and this result goes to
                    // OnDone; a response with success false keeps the file for a later run.
                    keepDialogOpen = !UploadNext();
                }

                // Reached only when parsing succeeded, so a non-JSON reply keeps the handler for
                // the next request.
                certificateResque = null;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        www.Dispose();

        if (keepDialogOpen)
        {
            OnDone(resultMsg);
        }
    }

    /// <summary>
    /// Shape of the server's JSON reply; JsonUtility reads only public fields of Serializable
    /// classes.
    /// </summary>
    [Serializable]
    class UploadResult
    {
        public bool success;
        public string msg = "";
    }

    /// <summary>
    /// The busy check comes first, so a running upload reports busy even away from the menu.
    /// </summary>
    public static void UploadData()
    {
        if (DataUploader.isBusy)
        {
            ConfirmDialog.Show(GameControl.language.uploadBusy, (ok) => { });
            return;
        }

        if (!DataUploader.canUpload)
        {
            ConfirmDialog.Show(GameControl.language.uploadFromGameMenuOnly, (ok) => { });
            return;
        }

        ConfirmDialog.Show(GameControl.language.uploadConfirm, (ok) =>
        {
            if (ok)
            {
                var go = new GameObject("DataUploader");
                go.AddComponent<DataUploader>();
            }
        });
    }
}
