/*
 * Downloads homework attachments into a local cache folder and keeps each attachment's Percent,
 * FileState and LocalFileName in step with what is on disk. DownloadAsync first calls
 * IsDownloaded, which both checks for the cached file and resets those fields; only on a miss does
 * it start StartCore as a separate task. StartCore streams the file into a ".part" file through
 * one shared HttpClient, then, under a lock on the attachment, either renames that file into place
 * or deletes it and marks the attachment as failed or leaves it cancelled.
 */
namespace MireRa.Modules.Homework
{
	using System;
	using System.IO;
	using System.Net.Http;
	using System.Runtime.CompilerServices;
	using System.Threading;
	using System.Threading.Tasks;
	using MireRa.CommonUtils.Logger;
	using MireRa.Core;
	using MireRa.Model;
	using MireRa.Models.Homework;
	using MireRa.Threading.Tasks;

	internal static class AttachmentExtensions
	{
		/// <summary>
		/// Shared by every download; with UseProxy false, requests ignore the system proxy
		/// settings.
		/// </summary>
		private static readonly HttpClient httpClient = new HttpClient(new HttpClientHandler { UseProxy = false });

		/// <summary>
		/// Returns the same attachment object on every path; callers read the outcome from
		/// FileState and Percent, because transfer errors are logged, not thrown.
		/// </summary>
		internal static async Task<Attachment> DownloadAsync(this Attachment attachment)
		{
			// 两种情况下考虑使用缓存中的文件
			// 1. 用户选择示例中的附件文件
			// 2. 用户选择直接打开查看、修改附件文件
			if (attachment.IsDownloaded() == true)
			{
				return attachment;
			}

			// 在 Task 中执行，防止 IE 等顿死应用程序
			return await Task.Factory.StartNew(StartCore, attachment).Unwrap();
		}

		/// <summary>
		/// Has side effects as well as answering: a present file sets Percent to 1.0 and
		/// LocalFileName but leaves FileState alone, while a missing file sets Percent to 0.0 and
		/// FileState to Normal without clearing LocalFileName.
		/// </summary>
		internal static bool IsDownloaded(this Attachment attachment)
		{
			var localFileName = GetLocalFileName(attachment);
			if (File.Exists(localFileName) != false)
			{
				// 将相关数据恢复到已下载状态
				attachment.Percent = 1.0;
				attachment.LocalFileName = localFileName;
				return true;
			}
			else
			{
				// 将相关数据恢复到未下载状态
				attachment.Percent = 0.0;
				attachment.FileState = FileState.Normal;
				return false;
			}
		}

		internal static DisplayImg ToDisplayImg(this Attachment attachment)
		{
			return new DisplayImg
			{
				Name = attachment.StudentName,
				Path = attachment.LocalFileName,
				ResourceId = attachment.ID,
				BelongStuId = attachment.CreatorUserID,
				HomeworkId = attachment.PID,
			};
		}

		/// <summary>
		/// The paths are built before the try, so an error while building them escapes to the
		/// caller instead of marking the attachment Failed.
		/// </summary>
		private static async Task<Attachment> StartCore(Attachment attachment)
		{
			#region VARIABLE DECLARATIONS

			var localFileName = attachment.GetLocalFileName();
			var partFileName = localFileName + ".part";
			var size = attachment.Size;

			#endregion

			#region DOWNLOAD ATTACHMENT

			try
			{
				attachment.FileState = FileState.Downloading;
				// A tiny non-zero value, so the attachment no longer reads 0.0, the value that the
				// missing, cancelled and failed paths set.
				attachment.Percent = 0.00000001;

				// 等待动画结束
				SpinWait.SpinUntil(Animating, 128);

				var cancelled = false;
				// FileMode.Create truncates any leftover ".part" file, so the cache name only
				// appears once a file is complete; FileShare.Read lets others read the file during
				// the download.
				using (var src = await httpClient.GetStreamAsync(attachment.FileUrl1))
				using (var dst = new FileStream(partFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
				{
					var received = 0;
					var totalReceived = 0.0;
					var buffer = new byte[32 * 1024];
					// Reads synchronously in 32 KB chunks; cancellation is noticed only between
					// chunks, by polling FileState, and the chunk read at that moment is dropped.
					while (cancelled == false && (received = src.Read(buffer, 0, buffer.Length)) != 0)
					{
						if (attachment.FileState == FileState.Cancelled)
						{
							cancelled = true;
						}
						else
						{
							dst.Write(buffer, 0, received);
							// Bytes so far over the expected Size, so 65,536 bytes of a
							// 262,144-byte file gives 0.25; the division is floating point, so a
							// zero Size after any data gives infinity, which later counts as
							// complete.
							attachment.Percent = (totalReceived += received) / size;
						}
					}
				}

				// 下载被取消
				lock (attachment)
				{
					// Percent is reset, but FileState stays as the loop found it, Cancelled.
					if (cancelled == true)
					{
						attachment.Percent = 0.0;
						DeleteUnfinished(partFileName);
					}
					else if (attachment.Percent >= 1.0)
					{
						// Success means the bytes received reached at least Size, and a stream
						// that ends short falls to Failed; the old file is deleted first because
						// File.Move will not overwrite an existing target.
						File.Delete(localFileName);
						File.Move(partFileName, localFileName);
						attachment.Percent = 1.0;
						attachment.FileState = attachment.IsSelected ? FileState.Selected : FileState.Downloaded;
						attachment.LocalFileName = localFileName;
					}
					else
					{
						attachment.Percent = 0.0;
						attachment.FileState = FileState.Failed;
						DeleteUnfinished(partFileName);
					}
				}
			}
			catch (Exception ex)
			{
				// HTTP errors from GetStreamAsync and I/O errors land here, and the attachment is
				// marked Failed before logging.
				lock (attachment)
				{
					attachment.Percent = 0.0;
					attachment.FileState = FileState.Failed;
					DeleteUnfinished(partFileName);
				}

				Log.Warning(string.Format("附件“{0}”下载失败：{1}", attachment.FileUrl1, ex.ToString()));
			}

			#endregion

			return attachment;
		}

		private static string GetLocalFileName(this Attachment attachment)
		{
			// MD5 is preferred and ID is the fallback, so MD5 "ab12" with Extension "mp4" gives
			// "ab12.mp4"; Path.GetFileName drops any directory part of the built name.
			var name = Path.GetFileName(string.Format("{0}.{1}", attachment.MD5 ?? attachment.ID, attachment.Extension));
			return Path.Combine(GetCacheDirectory(), name);
		}

		private static string GetCacheDirectory()
		{
			// Uses GlobalConstant.Homework unless it is null or blank, otherwise a fixed folder
			// under the temp path; the folder is created on the first call that finds it absent.
			var directory = string.IsNullOrWhiteSpace(GlobalConstant.Homework)
				? Path.Combine(Path.GetTempPath(), "{32B7DBE8-C94E-4640-B569-42E04939657C}")
				: GlobalConstant.Homework;

			if (Directory.Exists(directory) == false)
			{
				Directory.CreateDirectory(directory);
			}

			return directory;
		}

		/// <summary>
		/// Logs instead of throwing, so cleanup inside StartCore's catch block cannot raise a
		/// second exception.
		/// </summary>
		private static void DeleteUnfinished(string fileName)
		{
			try
			{
				File.Delete(fileName);
			}
			catch (Exception ex)
			{
				Log.Warning(string.Format("删除下载失败的“{0}”文件时发成错误：{1}", fileName, ex.ToString()));
			}
		}

		/// <summary>
		/// Always false, so the SpinUntil in StartCore waits out its full 128 ms timeout.
		/// </summary>
		private static bool Animating()
		{
			return false;
		}
	}
}
