using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Sends each request as JSON over HTTP to ServerUrl + "/" + command and hands the parsed reply to
/// the callback on the main thread, or null when the server can't be reached or the reply can't
/// be read.
/// </summary>
public class NetManager : MonoSingleton<NetManager>
{
    public static string ServerUrl = "http://127.0.0.1:8080";

    static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

    public void Send<TRes>(string command, object req, Action<TRes> callback) where TRes : class
    {
        StartCoroutine(ProcessSend(command, JsonUtility.ToJson(req), callback));
    }

    IEnumerator ProcessSend<TRes>(string command, string body, Action<TRes> callback) where TRes : class
    {
        var task = Post(ServerUrl.TrimEnd('/') + "/" + command, body);
        while (!task.IsCompleted)
        {
            yield return null;
        }

        TRes res = null;
        if (task.Status == TaskStatus.RanToCompletion)
        {
            try
            {
                res = JsonUtility.FromJson<TRes>(task.Result);
            }
            catch (Exception e)
            {
                Debug.Log("NetManager: unreadable reply to " + command + ", " + e.Message);
            }
        }
        else
        {
            Debug.Log("NetManager: " + command + " failed, " + task.Exception.InnerException.Message);
        }

        if (callback != null)
        {
            callback(res);
        }
    }

    static async Task<string> Post(string url, string body)
    {
        using (var response = await client.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json")))
        {
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }
}
