/*
 * Turns events from PenManager.Instance into lists of local window operations and republishes them
 * through the ReceiveCommand event. Start subscribes to the manager's connect, disconnect and
 * command events, and Stop removes the same handlers. Each handler builds a list and hands it to
 * FireReceiveCommand, which raises the event only when the list is non-empty. Pen commands are
 * dropped while GlobalConstant.IsImporting is set, and the screen-share, send-to-students and
 * homework cases also need AppConfig.IsActive and App.IsLogin. A long touch raises no event and
 * shows a confirmation dialog on the UI thread instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MireRa.Core;
using ELBEBEX.Device.Pen;
using MireRa.Net;
using System.Windows;

namespace MireRa.RemoteControl
{
    public class RemotePenControler
    {
        /// <summary>
        /// Calling Start twice adds each handler twice, so every pen event is then raised twice;
        /// each Stop call removes one subscription.
        /// </summary>
        public void Start()
        {
            PenManager.Instance.Connected += Instance_Connected;
            PenManager.Instance.NewCommand += Instance_penCommandEvent;
            PenManager.Instance.Disconnected += Instance_Disconnected;
        }

        /// <summary>
        /// Reports a pen connection as a single BluePenConnected operation; unlike pen commands
        /// this is not suppressed during an import.
        /// </summary>
        void Instance_Connected()
        {
            List<LocalWindowOperCommandData> operations = new List<LocalWindowOperCommandData>();
            operations.Add(new LocalWindowOperCommandData()
            {
                Command = LocalWindowOperType.BluePenConnected,
            });

            FireReceiveCommand(operations);
        }

        /// <summary>
        /// Mirrors Instance_Connected for a disconnection, again without the import check.
        /// </summary>
        void Instance_Disconnected()
        {
            List<LocalWindowOperCommandData> operations = new List<LocalWindowOperCommandData>();
            operations.Add(new LocalWindowOperCommandData()
            {
                Command = LocalWindowOperType.BluePenDisconnected,
            });

            FireReceiveCommand(operations);
        }

        /// <summary>
        /// Removes the handlers Start added; calling Stop without a prior Start has no effect,
        /// since removing a handler that was never added does nothing.
        /// </summary>
        public void Stop()
        {
            PenManager.Instance.Connected -= Instance_Connected;
            PenManager.Instance.NewCommand -= Instance_penCommandEvent;
            PenManager.Instance.Disconnected -= Instance_Disconnected;
        }

        /// <summary>
        /// Maps one pen command to an ordered list of operations and raises ReceiveCommand with it;
        /// command types with no case here, and cases whose activation or login check fails, return
        /// without raising anything.
        /// </summary>
        void Instance_penCommandEvent(ECommandType commandType)
        {
            if (GlobalConstant.IsImporting)
            {
                //正在导入课件，忽略掉收到蓝牙指令
                return;
            }
            // The import check runs before any mapping, so during an import every pen command, a
            // long touch included, is ignored.
            List<LocalWindowOperCommandData> operations = new List<LocalWindowOperCommandData>();

            switch (commandType)
            {
                // A touch start asks for recording to be opened and then resumed, in that order,
                // in one list, so the consumer receives both together.
                case ECommandType.BeginTouch:
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.OpenRecordVideo,
                        });

                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.ResumeRecordVideo,
                        });
                        FireReceiveCommand(operations);
                        return;
                    }
                case ECommandType.EndTouch:
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.PauseRecordVideo,
                        });
                        FireReceiveCommand(operations);
                        return;
                    }
                case ECommandType.DoubleTouch:
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.SaveRecordVideo,
                        });
                        FireReceiveCommand(operations);
                        return;
                    }
                // The zoom and full-size cases open the teaching toolbar before changing the board
                // size, so the toolbar is requested whichever size operation follows.
                case ECommandType.ZoomIn:
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.OpenTeachingToolBar,
                        });

                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.ZomInBoard,
                        });

                        FireReceiveCommand(operations);

                        return;
                    }
                case ECommandType.ZoomOut:
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.OpenTeachingToolBar,
                        });

                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.ZoomOutBoard,
                        });
                        FireReceiveCommand(operations);

                        return;
                    }
                case ECommandType.Full:
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.OpenTeachingToolBar,
                        });

                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.RestoreBoardSize,
                        });

                        FireReceiveCommand(operations);
                        return;
                    }
                // Each of the three colour and three width commands maps one-to-one to a
                // drawing-pen preset, with no parameters.
                case ECommandType.Pen1Color:
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.SetDrawingPenColor1,
                        });

                        FireReceiveCommand(operations);
                        return;
                    }
                case ECommandType.Pen2Color:
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.SetDrawingPenColor2,
                        });

                        FireReceiveCommand(operations);
                        return;
                    }
                case ECommandType.Pen3Color:
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.SetDrawingPenColor3,
                        });

                        FireReceiveCommand(operations);
                        return;
                    }
                case ECommandType.Pen1Width:
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.SetDrwaingPenWidth1,
                        });
                        FireReceiveCommand(operations);
                        return;
                    }
                case ECommandType.Pen2Width:
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.SetDrwaingPenWidth2,
                        });
                        FireReceiveCommand(operations);
                        return;
                    }
                case ECommandType.Pen3Width:
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.SetDrwaingPenWidth3,
                        });
                        FireReceiveCommand(operations);
                        return;
                    }
                // Toggles teacher screen sharing: when TeacherShower is running it asks to stop,
                // otherwise it asks to start with a progress-form argument; without activation and
                // login the case breaks and nothing is raised.
                case ECommandType.RealTimeVideo:
                    {
                        if (AppConfig.IsActive && App.IsLogin)
                        {
                            FireReceiveCommand(new List<LocalWindowOperCommandData>(operations));
                            operations.Clear();
                            // The share state is read when the command arrives, so consecutive
                            // presses alternate between stop and start.
                            if (TeacherShower.Instance.Running)
                            {
                                //关闭屏幕共享
                                operations.Add(new LocalWindowOperCommandData()
                                {
                                    Command = LocalWindowOperType.StopTeacherScreenShare,
                                });
                            }
                            else
                            {
                                //启动屏幕共享
                                operations.Add(new LocalWindowOperCommandData()
                                {
                                    Command = LocalWindowOperType.StartTeacherScreenShare,
                                    CommandParams = new WithoutUserCancelProgressFormShowArgs<double>(2.2d)
                                });
                            }
                            FireReceiveCommand(operations);
                            return;
                        }
                        break;
                    }
                // Sends the board to all students, with the same progress-form argument as
                // starting a screen share, only when the app is active and logged in.
                case ECommandType.SelectAll:
                {
                    if (AppConfig.IsActive && App.IsLogin)
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.SendBoardToAllStudents,
                            CommandParams = new WithoutUserCancelProgressFormShowArgs<double>(2.2d)
                        });
                        FireReceiveCommand(operations);
                        return;
                    }
                        break;
                }
                // Creates homework under the same activation and login check; when the check
                // fails, control reaches the break after the block.
                case ECommandType.SelectDing:
                {
                    if (AppConfig.IsActive && App.IsLogin)
                    {
                        operations.Add(new LocalWindowOperCommandData()
                        {
                            Command = LocalWindowOperType.CreateHomework,
                        });
                        FireReceiveCommand(operations);
                        return;
                    }
                }
                break;
                // A long touch starts a task that blocks on the UI dispatcher to show a modal
                // confirmation, so the pen event handler returns without waiting for the user.
                case ECommandType.LongTouch:
                    {
                        Task.Factory.StartNew(() =>
                        {
                            App.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                MireRa.CommonUtils.PopWindow.ConfirmPopWindow win = new CommonUtils.PopWindow.ConfirmPopWindow(CommonUtils.PopWindow.ConfirmMessageType.DeleteTeachingRecordTask, "确定归档掌中黑板？", "关  闭");
                                var dr = win.ShowDialog();
                                // ShowDialog returns a nullable bool, so only an explicit
                                // confirmation clears the strokes of the pen's current book;
                                // closing or cancelling leaves them.
                                if (dr == true)
                                {
                                    PenManager.Instance.ClearCurrentBookStrokes();
                                }
                            }));
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Drops empty lists so subscribers never see a CommandEventArgs without operations.
        /// </summary>
        protected void FireReceiveCommand(List<LocalWindowOperCommandData> operations)
        {
            if (operations.Count > 0)
            {
                this.OnReceiveCommand(new CommandEventArgs(operations));
            }
        }

        public event EventHandler<CommandEventArgs> ReceiveCommand;

        protected virtual void OnReceiveCommand(CommandEventArgs args)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null reference.
            EventHandler<CommandEventArgs> onReceiveCommand = ReceiveCommand;
            if (onReceiveCommand != null)
            {
                onReceiveCommand(this, args);
            }
        }
    }

    /// <summary>
    /// Carries the operation list to subscribers; it keeps the caller's list itself rather than a
    /// copy, so later changes to that list show through Operations.
    /// </summary>
    public class CommandEventArgs : EventArgs
    { 
        public CommandEventArgs(List<LocalWindowOperCommandData> operations)
        {
            this.Operations = operations;
        }

        public List<LocalWindowOperCommandData> Operations { get; private set; }
    }
}
