using System;
using MireRa.Core.Pipe;
using MireRa.TaskService;
using Newtonsoft.Json;

namespace MireRa.Core
{
    /// <summary>
    /// 把 HTTP 请求交给任务服务（ICService）排队发送：经管道发 "FireHttpTask" 消息，内容为 JSON 的 HttpTask。
    /// 服务不可达时返回 false。
    /// </summary>
    public static class HttpTaskService
    {
        public enum HttpMethodType
        {
            Post,
            Get
        }

        private const string HttpTaskMsg = "FireHttpTask";

        public static bool AddHttpTask(string url, string data, HttpMethodType method)
        {
            var client = new PipeClientService(PipeNames.TaskServicePipeName);
            if (!client.CanConnect)
            {
                return false;
            }
            var task = new HttpTask
            {
                Id = Guid.NewGuid().ToString("N"),
                Url = url,
                Data = data,
                Method = method == HttpMethodType.Get ? MireRa.TaskService.HttpMethodType.Get : MireRa.TaskService.HttpMethodType.Post
            };
            // True means only that the pipe was reachable and the message pushed; no reply is
            // awaited.
            client.PushMessage(HttpTaskMsg, JsonConvert.SerializeObject(task), null);
            return true;
        }
    }
}
