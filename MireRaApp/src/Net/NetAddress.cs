/*
 * Supplies the multicast group addresses and ports used by the classroom's send and receive
 * channels, mostly in normal-round and fixed pairs. Most group addresses are properties that
 * rebuild the address on every read through CreateGroupIpByLocalIp. That method swaps the third
 * octet for the last octet of GlobalNetworkParameter.HostIpInUse, so machines with different host
 * numbers land on different groups. Because the result is computed per read, a value read before
 * the host IP is set differs from one read after. AInitialGroupIp, MobileIp and all ports are
 * plain mutable static fields that are never adjusted.
 */
using System;
using System.Net.Sockets;
using MireRa.NetTask;

namespace MireRa.Net
{
    public class NetAddress
    {
        // 学生自动接收教师机播放视塾的组IP
        #region 自动接收视塾教学相关地址
        public static string APlayFrameGroupIp //教师机播放视塾端口
        {
            get { return CreateGroupIpByLocalIp("238.6.7.8"); }
        }

        public static string AFixFrameGroupIp //定位视塾端口
        {
            get { return CreateGroupIpByLocalIp("238.5.5.5"); }
        }
        #endregion

        #region 互动考试地址

        //发布新考试
        public static string MockFileSendNormalGroupIp { get { return CreateGroupIpByLocalIp("238.6.7.13"); } }

        public static string MockFileSendFixGroupIp { get { return CreateGroupIpByLocalIp("238.6.7.14"); } }

        //结束考试
        public static string InteractiveExamFileSendNormalGroupIp { get { return CreateGroupIpByLocalIp("238.6.7.17"); } }

        public static string InteractiveExamFileSendFixGroupIp { get { return CreateGroupIpByLocalIp("238.6.7.18"); } }

        //布置考试（没有问题）
        public static string InteractiveExamFileSendNormalGroupIpX { get { return CreateGroupIpByLocalIp("238.6.7.19"); } }

        public static string InteractiveExamFileSendFixGroupIpX { get { return CreateGroupIpByLocalIp("238.6.7.20"); } }

        #endregion

        // 教师机播放用于教学数据文件，学生机端接收的组IP
        // 发送包括普轮、定位轮、考试资源包、课前加载包等
        public static string AFileSendPlayGroupIp
        {
            get { return CreateGroupIpByLocalIp("238.6.7.11"); }
        }

        public static string AFileSendFixGroupIp
        {
            get { return CreateGroupIpByLocalIp("238.6.7.12"); }
        }

        // 文件中转站收集学生上传的文件的组IP，此接收端口为文件中转站端
        // 上传包括课堂传图、课堂笔记、学生作业和课前加载包
        public static string FileTransferNormalSendGroupIp
        {
            get { return CreateGroupIpByLocalIp("238.6.7.15"); }
        }

        public static string FileTransferRetransSendGroupIp
        {
            get { return CreateGroupIpByLocalIp("238.6.7.16"); }
        }

        // 私聊组播IP
        public static string AChatGroupIp
        {
            get { return CreateGroupIpByLocalIp("238.9.1.6"); }
        }

        public static string AChatFixGroupIp
        {
            get { return CreateGroupIpByLocalIp("238.9.1.7"); }
        }

        // 电子白板组播地址
        public static string ABoardPlayIp
        {
            get { return CreateGroupIpByLocalIp("238.6.7.9"); }
        }

        public static string ABoardFixIp
        {
            get { return CreateGroupIpByLocalIp("238.6.7.10"); }
        }

        // 命令交换组播IP
        public static string CommandGroupIp
        {
            get { return CreateGroupIpByLocalIp("225.3.1.5"); }
        }

        // 学生初始化组用于初始化命令,重登录命令
        public static string AInitialGroupIp = "238.9.1.5";

        #region 组端口

        public static ushort AInitialGroupPort = 9916;//自动初始化组端口
        public static ushort APlayFrameGroupPort = 4719;//播放视塾端口
        public static ushort AFixFrameGroupPort = 5718;//定位视塾端口
        //互动课堂手机端的地址
        public static string MobileIp = "238.9.1.8";
        public static ushort MobilePort = 9918;
        public static ushort MockFileSendNomalGroupPort = 4730;//普轮文件发送端口
        public static ushort MockFileSendFixGroupPort = 4731;//定位轮文件发送端口

        public static ushort InteractiveExamFileSendNormalGroupPort = 10001;//普轮端口
        public static ushort InteractiveExamFileSendFixGroupPort = 10002;//定位轮端口

        public static ushort InteractiveExamFileSendNormalGroupPortX = 10003;//教师端发送数据含有客户端接收确认的普轮
        public static ushort InteractiveExamFileSendFixGroupPortX = 10004;//教师端发送数据含有客户端接收确认的定位轮


        public static ushort AFileSendPlayGroupPort = 4740;
        public static ushort AFileSendFixGroupPort = 5730;

        public static ushort FileTransferNormalSendGroupPort = 5740;
        public static ushort FileTransferRetransSendDestPort = 5741;

        public static ushort AChatGroupPort = 7710;
        public static ushort AChatFixGroupPort = 7711;

        public static ushort ABoardPlayPort = 4720;
        public static ushort ABoardFixPort = 4721;
        //命令交换组端口
        public static ushort CommandGroupPort = 9917;

        #endregion

        /// <summary>
        /// Returns originGroupIp unchanged when HostIpInUse is null, blank or does not split into
        /// four parts; otherwise returns a copy of the group address with its third part replaced
        /// by the host's fourth part.
        /// </summary>
        private static string CreateGroupIpByLocalIp(string originGroupIp)
        {
            string groupIp = string.Empty;
            // The count of 4 caps the split at four pieces, so any extra dots stay inside the last
            // piece instead of adding elements.
            string[] ipSection = originGroupIp.Split(new string[] {"."}, 4, StringSplitOptions.RemoveEmptyEntries);

            string hostIp = GlobalNetworkParameter.HostIpInUse;
            if (string.IsNullOrWhiteSpace(hostIp))
            {
                return originGroupIp;
            }

            string[] localIpSection = hostIp.Split(new string[] { "." }, 4, StringSplitOptions.RemoveEmptyEntries);
            // Guards the index [3] below; a host value such as "localhost" splits into one piece
            // and falls back to the unmodified group address.
            if (localIpSection == null || localIpSection.Length != 4)
            {
                return originGroupIp;
            }

            // Only the group address's third part changes; its first, second and fourth parts are
            // kept as given.
            ipSection[2] = localIpSection[3];
            foreach (var sectionItem in ipSection)
            {
                // Joining puts a dot after every part, e.g. "238.6.23.8.", so the last character
                // is dropped next.
                groupIp += sectionItem + ".";
            }
            groupIp = groupIp.Remove(groupIp.Length - 1, 1);

            return groupIp .Trim();
        }

    }
}
