/*
 * Entry point of the task service: Start wires pipe messages to handlers and starts the network
 * check, plugins, the HTTP queue and saved transfers, and Stop saves transfers and closes the
 * pipe. A pipe message with the id FireHttpTask becomes an HttpTask in the queue; any other id is
 * offered to each loaded plugin in turn.
 */
using MireRa.Transports;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MireRa.TaskService.Pipe;
using MireRa.Core.Pipe;
using System;
using NamedPipeWrapper;
using MireRa.TaskService.Plugins;

namespace MireRa.TaskService
{
    public static class NetTaskService
    {


        private static readonly string HttpTaskMsg = "FireHttpTask";

        public static void Start()
        {
            // MireRa.Transports' uploads read IsExistEdgeServ through the host's "ConfigParam": the connectivity check's edge server state.
            MireRa.Framework.AppContext.EventFacade.AddFuncT<string, string>("ConfigParam", name => name == "IsExistEdgeServ" ? Network.IsConnectedToEdgeServer.ToString() : null);
            // The handler is attached before the pipe starts, so no message arrives with nobody
            // listening.
            TaskPipeService.PipeMessageEvent += TaskPipeService_PipeMessageEvent;
            TaskPipeService.Start();
            // Forces an immediate connectivity check, so IsConnectedToInternet is set soon after
            // start instead of after the first timer period.
            Network.InvalidateState();

            //插件初始化
            PluginsManager.Instance.LoadAllAssembly();

            //启动任务线程
            HttpTaskManager.Instance.Start();

            NetTaskStoreManager.Start();
        }

        public static void Stop()
        {
            NetTaskStoreManager.SaveAll();
            TaskPipeService.Stop();
        }

        private static void TaskPipeService_PipeMessageEvent(PipeMessage message)
        {
            if (message.Id == HttpTaskMsg)
            {
                try
                {
                    // Parse failures and errors inside AddTask end up in this catch and are
                    // logged, so a bad message never stops the pipe handler.
                    HttpTask task = JsonConvert.DeserializeObject<HttpTask>(message.Message);
                    HttpTaskManager.Instance.AddTask(task);
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex);
                }
            }
            else
            {
                Logger.Log.Info("TaskPipeService_PipeMessageEvent:" + message.Id);
                foreach (var item in PluginsManager.Instance.PluginModuleList)
                {
                    try
                    {
                        // The first plugin whose handler returns true claims the message and ends
                        // the loop; a plugin that throws is logged and the next one is tried.
                        if (item.MessageHander(message.Id, message.Message))
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error(ex);
                    }
                }
            }


        }


        public static void PushMessage(string pipeName, string id, string content)
        {
            // A new client is built for each message; if it cannot connect, the message is dropped
            // without error.
            var client = new PipeClientService(pipeName);
            if (client.CanConnect)
            {
                client.PushMessage(new PipeMessage { Id = id, Message = content }, null);
            }
        }

    }
}
