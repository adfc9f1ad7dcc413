/*
 * Checks a purchase token with a remote endpoint and reports the result. Request starts a
 * coroutine that validates the fields, sends a Started analytics event, posts the form, and reads
 * the first byte of the reply to call the success or fail delegate. Start binds the three
 * delegates to the handlers here, each of which sends an IAPVerificationResult event with the
 * elapsed time in milliseconds. Request must come after Start, since the error path calls its
 * delegate without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class PurchaseVerification : MonoBehaviour
{
    /// <summary>
    /// Signature shared by the success, fail and error callbacks.
    /// </summary>
    public delegate void MyDel(PurchaseInfo purchaseInfo);

    public static PurchaseVerification instance;

    /// <summary>
    /// Called when the reply's first byte is '1' or '2'.
    /// </summary>
    public MyDel OnVerificationSuccess;

    /// <summary>
    /// Called for any other non-empty reply.
    /// </summary>
    public MyDel OnVerificationFail;

    /// <summary>
    /// Called only when required fields are empty; network and HTTP errors do not use it.
    /// </summary>
    public MyDel OnVerificationError;

    public void Awake()
    {
        instance = this;
    }

    void VerificationSuccess(PurchaseInfo purchaseInfo)
    {
        Debug.Log("VerificationSuccess " + purchaseInfo.pId);
        Debug.Log("Completed in: " + (Time.realtimeSinceStartup - purchaseInfo.startTime).ToString() + "sec");
        Debug.Log("Can send purchase event:" + purchaseInfo.localPrice.ToString() + purchaseInfo.currencyCode.ToString());

        var eventName = "IAPVerificationResult";
        var eventValue = new Dictionary<string, object>();
        eventValue.Add("level", Data.consts.CurLevel());
        eventValue.Add("tryCount", Data.saver.cntR);
        eventValue.Add("productID", purchaseInfo.pId);
        eventValue.Add("price", (float)Convert.ToDouble(purchaseInfo.localPrice));
        eventValue.Add("currency", purchaseInfo.currencyCode);
        eventValue.Add("result", "Success");
        // Elapsed milliseconds, for example startTime 12.0 and current time 13.25 give 1250.
        eventValue.Add("time", Mathf.RoundToInt((Time.realtimeSinceStartup - purchaseInfo.startTime) * 1000f));
        AnaliticsEventsManager.SendEvent(eventName, eventValue);
    }

    void VerificationFail(PurchaseInfo purchaseInfo)
    {
        var eventName = "IAPVerificationResult";
        var eventValue = new Dictionary<string, object>();
        eventValue.Add("level", Data.consts.CurLevel());
        eventValue.Add("tryCount", Data.saver.cntR);
        eventValue.Add("productID", purchaseInfo.pId);
        eventValue.Add("price", (float)Convert.ToDouble(purchaseInfo.localPrice));
        eventValue.Add("currency", purchaseInfo.currencyCode);
        eventValue.Add("result", "Failed");
        eventValue.Add("time", Mathf.RoundToInt((Time.realtimeSinceStartup - purchaseInfo.startTime) * 1000f));
        AnaliticsEventsManager.SendEvent(eventName, eventValue);

        Debug.Log("VerificationFail " + purchaseInfo.pId);
    }

    void VerificationError(PurchaseInfo purchaseInfo)
    {
        var eventName = "IAPVerificationResult";
        var eventValue = new Dictionary<string, object>();
        eventValue.Add("level", Data.consts.CurLevel());
        eventValue.Add("tryCount", Data.saver.cntR);
        eventValue.Add("productID", purchaseInfo.pId);
        eventValue.Add("price", (float)Convert.ToDouble(purchaseInfo.localPrice));
        eventValue.Add("currency", purchaseInfo.currencyCode);
        eventValue.Add("result", "Error");
        eventValue.Add("time", Mathf.RoundToInt((Time.realtimeSinceStartup - purchaseInfo.startTime) * 1000f));
        AnaliticsEventsManager.SendEvent(eventName, eventValue);

        Debug.Log("VerificationError " + purchaseInfo.pId);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Assigning here replaces any handlers other code set before Start.
        OnVerificationSuccess = new MyDel(VerificationSuccess);
        OnVerificationFail = new MyDel(VerificationFail);
        OnVerificationError = new MyDel(VerificationError);
    }

    /// <summary>
    /// The coroutine runs on this object, so it stops if the object is deactivated or destroyed.
    /// </summary>
    public void Request(PurchaseInfo purchaseInfo)
    {
        StartCoroutine(Upload(purchaseInfo));
    }

    IEnumerator Upload(PurchaseInfo purchaseInfo)
    {

        // The app name, product ID and token are all required; any null or empty value ends the
        // check without a request.
        if (String.IsNullOrEmpty(purchaseInfo.appName)
            || String.IsNullOrEmpty(purchaseInfo.pId)
            || String.IsNullOrEmpty(purchaseInfo.token))
        {
            Debug.LogError("wrong parameters");

            OnVerificationError(purchaseInfo);
            yield break;
        }

        // Reported before the request, so each attempt with valid fields logs a Started event.
        var eventName = "IAPVerificationResult";
        var eventValue = new Dictionary<string, object>();
        eventValue.Add("level", Data.consts.CurLevel());
        eventValue.Add("tryCount", Data.saver.cntR);
        eventValue.Add("productID", purchaseInfo.pId);
        eventValue.Add("price", (float)Convert.ToDouble(purchaseInfo.localPrice));
        eventValue.Add("currency", purchaseInfo.currencyCode);
        eventValue.Add("result", "Started");
        eventValue.Add("time", Mathf.RoundToInt((Time.realtimeSinceStartup - purchaseInfo.startTime) * 1000f));
        AnaliticsEventsManager.SendEvent(eventName, eventValue);

        WWWForm form = new WWWForm();
        form.AddField("appName", purchaseInfo.appName);
        form.AddField("pId", purchaseInfo.pId);
        form.AddField("token", purchaseInfo.token);

        // The three fields are sent as POST form data.
        UnityWebRequest www = UnityWebRequest.Post("https://purchase-check.example/RequestCheck", form);
        yield return www.SendWebRequest();
        // A network or HTTP error sends a NetworkError event and calls none of the delegates.
        if (www.isNetworkError || www.isHttpError)
        {
            var eventNameNetError = "IAPVerificationResult";
            var eventValueNetError = new Dictionary<string, object>();
            eventValueNetError.Add("level", Data.consts.CurLevel());
            eventValueNetError.Add("tryCount", Data.saver.cntR);
            eventValueNetError.Add("productID", purchaseInfo.pId);
            eventValueNetError.Add("price", (float)Convert.ToDouble(purchaseInfo.localPrice));
            eventValueNetError.Add("currency", purchaseInfo.currencyCode);
            eventValueNetError.Add("result", "NetworkError");
            eventValueNetError.Add("time", Mathf.RoundToInt((Time.realtimeSinceStartup - purchaseInfo.startTime) * 1000f));
            AnaliticsEventsManager.SendEvent(eventNameNetError, eventValueNetError);

            Debug.LogError(www.error);
        }
        else
        {
            byte[] callBack = www.downloadHandler.data;
            // An empty reply body calls no delegate and sends no event.
            if (callBack.Length > 0)
            {
                // The first byte is compared with the character codes of '1' and '2'; for example,
                // a body of "1" counts as success and "0" as failure.
                if (callBack[0] == '1' || callBack[0] == '2')
                {
                    if (OnVerificationSuccess != null)
                    {
                        OnVerificationSuccess(purchaseInfo);
                    }
                }
                else
                {
                    if (OnVerificationFail != null)
                    {
                        OnVerificationFail(purchaseInfo);
                    }
                }
            }
        }
    }
}
