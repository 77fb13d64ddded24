/*
 * Listens for UDP datagrams and decodes each one as UTF-8 JSON into a MouseInfo, then raises
 * MouseInfoEvent. The server is created and its handler attached in the constructor, so Start and
 * Stop only begin and end receiving.
 */
using MireRa.CommonUtils;
using SocketProxy.ColaSocket.Client;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows;

namespace MireRa.RemoteControl.Mark
{
    public class TouchReceiver
    {
        public UdpReceiveServer Server { get; private set; }

        public TouchReceiver()
        {
            Server = new UdpReceiveServer();
            Server.OnReceived += Server_OnReceived;
        }

        public event Action<MouseInfo> MouseInfoEvent;

        private void Server_OnReceived(System.Net.IPEndPoint remoteEp, byte[] data)
        {
            // Empty datagrams are ignored before any decoding.
            if (data.Length == 0)
            {
                return;
            }

            // Text or JSON that cannot be parsed is logged at debug level and the datagram is
            // dropped.
            try
            {
                var touchStr = Encoding.UTF8.GetString(data);

                var info = JsonHelper.DeSerialize<MouseInfo>(touchStr);

                if (info != null && MouseInfoEvent != null)
                {
                    MouseInfoEvent(info);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug("UdpReceiveServer Error:" + ex.Message);
            }
        }

        public void Start()
        {
            Server.StartReceive(35555);
        }

        public void Stop()
        {
            Server.StopReceive();
        }
    }

    public class MouseInfo
    {
        public float scale;

        public double rage;

        public int status;

        public int width;

        public int height;

        public Point point;

        public Point centPoint;

        public List<Point> points;

        public string penColor;

        public int penDiameter;

        public int index;

        /// <summary>
        /// Inside MouseInfo this nested Point, not System.Drawing.Point, is the type used by point,
        /// centPoint and points.
        /// </summary>
        public class Point
        {
            public double pointX;
            public double pointY;

            public Point(double x, double y)
            {
                this.pointX = x;
                this.pointY = y;
            }
        }

        /// <summary>
        /// Index comes first, then status and the coordinates of point; index 2, status 1 and point
        /// (3.5, 4) give "2,status:1,X:3.5,Y:4".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{3},status:{2},X:{0},Y:{1}", this.point.pointX, this.point.pointY, status, index);
        }
    }
}
