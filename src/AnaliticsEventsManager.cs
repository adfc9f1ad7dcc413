/*
 * Sends named events, with or without parameters, from static methods to Firebase Analytics, the
 * Facebook SDK, KHD.FlurryAnalytics and DevToDev, so callers need no instance. The component's
 * Start only initialises the Facebook SDK, and Facebook events are sent only after that has
 * finished.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;
using Facebook.Unity;
using System;

public class AnaliticsEventsManager : MonoBehaviour
{
    public void Start()
    {
        FB.Init(() =>
        {
            FB.ActivateApp();
        });
    }

    /// <summary>
    /// Each service has its own try block, so a NullReferenceException from one is logged as a
    /// warning and the others still run; other exception types are not caught here.
    /// </summary>
    public static void SendEvent(string eventName, Dictionary<string, object> eventParams)
    {

         try
        {
            List<Parameter> globalParams = new List<Parameter>();

            // Only int, string and float values are copied, so values of other types and null
            // values are left out of this service's event.
            foreach (var eventParam in eventParams)
            {
                if (eventParam.Value is int)
                {
                    // Firebase parameters take long and double, so ints and floats widen to them.
                    globalParams.Add(new Parameter(eventParam.Key, (int)eventParam.Value));
                }
                if (eventParam.Value is string)
                {
                    globalParams.Add(new Parameter(eventParam.Key, (string)eventParam.Value));
                }
                if (eventParam.Value is float)
                {
                    globalParams.Add(new Parameter(eventParam.Key, (float)eventParam.Value));
                }
            }

            FirebaseAnalytics.LogEvent(
                           eventName,
                              globalParams.ToArray()
                       );
         }
         catch (NullReferenceException e)
         {
            Debug.LogWarning(e);
         }


        try
        {
            if (FB.IsInitialized)
            {


                FB.LogAppEvent(eventName, null, eventParams);
            }
        }
        catch (NullReferenceException e)
        {Debug.LogWarning(e);
        }

        try
        {
            // Every value is turned into a string here, so other types reach this service too; a
            // null value throws a NullReferenceException, which skips this service only.
            Dictionary<string, string> eventParamsToFlurryEvent = new Dictionary<string, string>();
            foreach (var eventParam in eventParams)
            {
                eventParamsToFlurryEvent.Add(eventParam.Key, eventParam.Value.ToString());
            }
            if (KHD.FlurryAnalytics.Instance != null)
            {

                KHD.FlurryAnalytics.Instance.LogEventWithParameters(eventName, eventParamsToFlurryEvent, true);
            }
        }
        catch (NullReferenceException e)
        {
            Debug.LogWarning(e);
        }

        try
        {
            DevToDev.CustomEventParams devMetricsEventParams = new DevToDev.CustomEventParams();
            foreach (var eventParam in eventParams)
            {
                if (eventParam.Value is int)
                {
                    devMetricsEventParams.AddParam(eventParam.Key, (int)eventParam.Value);

                }
                if (eventParam.Value is string)
                {
                    devMetricsEventParams.AddParam(eventParam.Key, (string)eventParam.Value);
                }
                if (eventParam.Value is float)
                {
                    // Floats are widened to double here, while ints and strings are added as they
                    // are.
                    devMetricsEventParams.AddParam(eventParam.Key, Convert.ToDouble(eventParam.Value));
                }
            }
            DevToDev.Analytics.CustomEvent(eventName, devMetricsEventParams);
        }
        catch (NullReferenceException e)
        {
            Debug.LogWarning(e);
        }
    }

    /// <summary>
    /// All four services share one try block, so a NullReferenceException from one skips the ones
    /// after it.
    /// </summary>
    public static void SendEvent(string eventName)
    {
          try
         {
                FirebaseAnalytics.LogEvent(
                               eventName
                           );

            if (FB.IsInitialized)
            {
                FB.LogAppEvent(eventName, 0,new Dictionary<string, object>());
            }

            if (KHD.FlurryAnalytics.Instance != null)
            {

                KHD.FlurryAnalytics.Instance.LogEvent(eventName, true);
            }

            DevToDev.Analytics.CustomEvent(eventName);
        }
        catch (NullReferenceException e)
        {
            Debug.LogWarning(e);
        }
    }
}
