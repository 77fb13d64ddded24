/*
 * Holds a teacher's classes and students for a WPF view. It loads a TeacherModel from the local
 * cache and, in online mode, merges it with the server's class list and the supplied realClasses,
 * then exposes it through Teacher and SelectedClass. Initialize must run first: it stores the
 * user, realClasses, query and cache path that Load, RefreshCache and Save rely on, and each of
 * those re-initializes the agent with them. Whole-teacher loads and refreshes serialize on
 * classesSyncRoot, while per-class student loads lock on the ClassModel itself. Edit commands
 * raise notice events for the view and set HasChanged in their callbacks; Save uploads changed
 * classes, and CoreSaveCache decides whether the cache file is overwritten.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using MireRa.ClassManager.Locators;
using MireRa.ClassManager.Model;
using MireRa.ClassManager.Services;
using MireRa.CommonUtils;
using MireRa.Interface;
using Newtonsoft.Json.Linq;
using MireRa.ClassManager.CommonUtils;
using Utils = MireRa.ClassManager.CommonUtils.Utils;

namespace MireRa.ClassManager.ViewModel
{
	/// <summary>
	/// The constructor is internal and takes the service agent, so instances come from the locator;
	/// Instance returns the locator's copy rather than a new one.
	/// </summary>
	public class StudentMangerViewModel : ViewModelBaseCore<StudentMangerViewModel>
	{
		/// <summary>
		/// Sentinel entry for the group filter. It is compared by reference, so only this object
		/// means "no filter", and Groups_CollectionChanged keeps it as the last item of
		/// GroupsFilter.
		/// </summary>
		private readonly MireRa.ClassManager.Model.GroupModel ALL_GROUP_FILTER = new MireRa.ClassManager.Model.GroupModel
		{
			Name = "所有分组"
		};

		/// <summary>
		/// Starts as an empty model so that Teacher, IsEmpty and HasChanged can be read before any
		/// load has run.
		/// </summary>
		private MireRa.ClassManager.Model.TeacherModel _teacher = new MireRa.ClassManager.Model.TeacherModel();

		private ObservableCollection<GroupModel> _groupsFilter = new ObservableCollection<GroupModel>();

		private GroupModel _selectedGoupFilter;

		/// <summary>
		/// Load and both RefreshCache overloads lock on this object, so a whole-teacher load and a
		/// refresh never run at the same time.
		/// </summary>
		private object classesSyncRoot = new object();

		private ITeacherServiceAgent teacherAgent;

		private IUser user;

		private bool isOnlineMode;

		private string cachePath;

		private IEnumerable<IClass> realClasses;

		private string realStuQuery;

		/// <summary>
		/// Set while a RefreshCache call is inside its lock. A second call made meanwhile returns
		/// false straight away instead of queueing behind the first.
		/// </summary>
		private bool refreshingCache;

		private int selectedClassIndex;

		private ClassModel selectedClass;

		private StudentModel selectedStudent;

		private bool isLoading;

		internal StudentMangerViewModel(ITeacherServiceAgent teacherAgent)
		{
			this.teacherAgent = teacherAgent;
		}

		public static StudentMangerViewModel Instance
		{
			get
			{
				return ViewModelLocator.GetInstance().StudentMangerViewModel;
			}
		}

		/// <summary>
		/// Must be called before any load or save, because those methods read user, realClasses,
		/// realStuQuery and cachePath from here. Setting IsOnlineMode goes through the property, so
		/// bindings are notified.
		/// </summary>
		public void Initialize(IUser user, IEnumerable<IClass> realClasses, string realStuQuery, bool isOnlineMode)
		{
			this.cachePath = BuildCachePath(user.UserId);
			if (user == null)
			{
				throw new ArgumentNullException("user");
			}
			if (string.IsNullOrEmpty(user.UserId))
			{
				throw new ArgumentNullException("teacherId");
			}
			this.user = user;
			this.realClasses = realClasses;
			this.realStuQuery = realStuQuery;
			this.teacherAgent.Initialize(user.UserId, this.cachePath, user.USessionId, user.PlatformCode, realStuQuery, user.LoginPlatformCode);
			this.IsOnlineMode = isOnlineMode;
		}

		/// <summary>
		/// A cache-only load that runs synchronously on the caller's thread without taking the
		/// lock. Teacher always ends up non-null, but the raw cache result is returned, so the
		/// caller can still see null when there was no cache.
		/// </summary>
		public TeacherModel LoadForTS()
		{
			TeacherModel cacheTeacher = teacherAgent.GetCacheTeacher();
			if (cacheTeacher == null)
			{
				Teacher = new TeacherModel();
			}
			else
			{
				Teacher = cacheTeacher;
			}
			if (Teacher != null && Teacher.Classs.Count > 0)
			{
				SelectedClass = Teacher.Classs[0];
			}
			else
			{
				SelectedClass = null;
			}
			return cacheTeacher;
		}

		/// <summary>
		/// The cache is read first; in online mode, when that cached teacher is not CloudLoaded, it
		/// is replaced by LoadOnlineTeacher's merged result. IsLoaded is cleared at the start and
		/// set only after Teacher has been assigned, so SaveCache will not write in between. A
		/// network failure is rethrown to the caller, leaving IsLoaded false.
		/// </summary>
		public bool Load()
		{
			this.IsLoaded = false;
			try
			{
				this.IsLoading = true;
				TeacherModel cacheTeacher = this.teacherAgent.GetCacheTeacher();
				object syncRoot;
				// Same as a lock statement on classesSyncRoot; the matching Monitor.Exit is in the
				// finally below.
				Monitor.Enter(syncRoot = this.classesSyncRoot);
				try
				{
					this.teacherAgent.Initialize(this.user.UserId, this.cachePath, this.user.USessionId, this.user.PlatformCode, this.realStuQuery, this.user.LoginPlatformCode);
					// A cached teacher already flagged CloudLoaded is used as it is, with no
					// network call.
					if (this.isOnlineMode && !cacheTeacher.CloudLoaded)
					{
						try
						{
							cacheTeacher = this.LoadOnlineTeacher();
						}
						catch (NetException ex)
						{
							cacheTeacher = this.teacherAgent.GetCacheTeacher();
							throw ex;
						}
					}
					// Teacher and SelectedClass are bound to the UI and the Teacher setter
					// attaches a collection handler, so they are set on the dispatcher thread.
					// Invoke is synchronous, so both are set before IsLoaded below.
					Application.Current.Dispatcher.Invoke(new Action(delegate
					{
						if (cacheTeacher == null)
						{
							this.Teacher = new TeacherModel();
						}
						else
						{
							this.Teacher = cacheTeacher;
						}
						if (this.Teacher != null && this.Teacher.Classs.Count > 0)
						{
							this.SelectedClass = this.Teacher.Classs[0];
						}
						else
						{
							this.SelectedClass = null;
						}
					}));
				}
				finally
				{
					Monitor.Exit(syncRoot);
				}
				// SaveCache only writes once IsLoaded is true.
				this.IsLoaded = cacheTeacher != null;
				this.IsLoading = false;
				return cacheTeacher != null;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				this.IsLoading = false;
			}
		}

		/// <summary>
		/// Builds the class list from the server's classes. Non-Local classes that realClasses
		/// lacks are dropped, classes in realClasses but not online are added as Cloud classes, and
		/// names come from realClasses. Example: online [A Cloud, L Local, X Cloud] with
		/// realClasses [B, A] gives [B, A, L], since X is removed, B is inserted at 0 and A is
		/// renamed.
		/// </summary>
		private TeacherModel LoadOnlineTeacher()
		{
			TeacherModel onlineClasses = teacherAgent.GetOnlineClasses();
			// Runs backwards so that RemoveAt does not shift an unvisited element into the current
			// index.
			for (int index = onlineClasses.Classs.Count - 1; index >= 0; index--)
			{
				// Local classes are kept whether or not realClasses contains them.
				if (onlineClasses.Classs[index].Source != MireRa.ClassManager.Model.StoreSource.Local && (from s in realClasses
					where s.Id == onlineClasses.Classs[index].Id
					select s).Count() == 0)
				{
					onlineClasses.Classs.RemoveAt(index);
				}
			}
			int insertIndex = 0;
			foreach (IClass c in realClasses)
			{
				IClass item = c;
				IEnumerable<ClassModel> source = from s in onlineClasses.Classs
					where s.Id == item.Id
					select s;
				if (source.Count() == 0)
				{
					ClassModel classModel = new ClassModel
					{
						Id = item.Id,
						Name = item.Name,
						Source = MireRa.ClassManager.Model.StoreSource.Cloud
					};
					// Classes missing online are inserted at the front in realClasses order. insertIndex
					// keeps them in that order ahead of the existing ones. Classes that already
					// exist only take the name from realClasses.
					onlineClasses.Classs.Insert(insertIndex, classModel);
					insertIndex++;
				}
				else
				{
					source.First().Name = item.Name;
				}
			}
			onlineClasses.Init();
			// All per-class flags are cleared, so RefreshCache treats every class as not yet
			// loaded and fetches its students.
			foreach (ClassModel classs in onlineClasses.Classs)
			{
				classs.CloudLoaded = false;
				classs.CacheLoaded = false;
			}
			// Marks the class list itself as having come from the server.
			onlineClasses.CloudLoaded = true;
			return onlineClasses;
		}

		/// <summary>
		/// Runs Load and then clears the change flags, so freshly loaded data does not count as
		/// unsaved edits. If Load throws, the task faults and ResetChange does not run.
		/// </summary>
		public Task<bool> LoadAsync()
		{
			return Task<bool>.Factory.StartNew(delegate
			{
				Load();
				ResetChange();
				return IsLoaded;
			}, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
		}

		/// <summary>
		/// Rebuilds the teacher and all student lists, then writes the cache without assigning
		/// Teacher. Online, each class that is not CloudLoaded goes into one batched
		/// virtual-student request. Cloud-sourced classes also get a real-roster load into a
		/// separate ClassModel copy, which is merged into the class once both tasks finish.
		/// Offline, the cached teacher is used and every class is marked not CloudLoaded.
		/// </summary>
		public bool RefreshCache()
		{
			if (refreshingCache)
			{
				return false;
			}
			lock (classesSyncRoot)
			{
				refreshingCache = true;
				try
				{
					TeacherModel teacherModel = null;
					teacherAgent.Initialize(user.UserId, cachePath, user.USessionId, user.PlatformCode, realStuQuery, user.LoginPlatformCode);
					if (isOnlineMode)
					{
						teacherModel = LoadOnlineTeacher();
					}
					else
					{
						teacherModel = teacherAgent.GetCacheTeacher();
						teacherModel.CacheLoaded = true;
						teacherModel.CloudLoaded = false;
					}
					List<ClassModel> unloadedClasses = new List<ClassModel>();
					List<ClassModel> realRosterClasses = new List<ClassModel>();
					ClassModel classModel = null;
					List<Task<bool>> loadTasks = new List<Task<bool>>();
					// classModel is a fresh object for each Cloud class, so the real roster lands
					// in a copy and not in the teacher's class; the two are joined by Id after
					// WaitAll.
					foreach (ClassModel @class in teacherModel.Classs)
					{
						if (IsOnlineMode)
						{
							if (!@class.CloudLoaded)
							{
								if (@class.Source == MireRa.ClassManager.Model.StoreSource.Cloud)
								{
									classModel = new ClassModel
									{
										Id = @class.Id
									};
									realRosterClasses.Add(classModel);
									loadTasks.Add(InternalLoadRealStudentsAsync(classModel));
								}
								unloadedClasses.Add(@class);
							}
							// Cleared so that students merged by the refresh are not taken for
							// user edits.
							@class.HasChanged = false;
						}
						else
						{
							@class.CloudLoaded = false;
						}
					}
					if (unloadedClasses.Count > 0)
					{
						loadTasks.Add(InternalLoadVirtualStudentsAsync(unloadedClasses));
					}
					teacherModel.HasChanged = false;
					try
					{
						// Both loader tasks catch their own exceptions and return a bool, and the
						// merge below runs whatever those bools are.
						Task.WaitAll(loadTasks.ToArray());
						foreach (ClassModel realRosterClass in realRosterClasses)
						{
							foreach (ClassModel unloadedClass in unloadedClasses)
							{
								if (realRosterClass.Id.Equals(unloadedClass.Id))
								{
									// Cloud classes are finished here: the real roster decides
									// which students remain. Local classes are finished inside
									// InternalLoadVirtualStudentsAsync.
									RemoveDuplication(realRosterClass.Students, unloadedClass.Students);
									unloadedClass.InitGroup();
									unloadedClass.CloudLoaded = true;
									break;
								}
							}
						}
					}
					catch (Exception ex)
					{
						Logger.Log.Error("一次性加载班级失败", ex);
					}
					// CoreSaveCache decides whether the rebuilt teacher replaces the stored cache.
					CoreSaveCache(teacherModel);
					return true;
				}
				finally
				{
					refreshingCache = false;
				}
			}
		}

		/// <summary>
		/// srcCollection is the authoritative roster and dstCollection the stored list. Each
		/// non-Local dst student missing from src is removed; a matching one takes src's name, and
		/// that src entry is consumed. Src students left over are then inserted at the front. Local
		/// dst students are never touched. Example: src [1 Ann, 2 Bo, 4 Di] and dst [1, 3, 5 Local]
		/// give [4, 2, 1 Ann, 5]. srcCollection is modified by this call.
		/// </summary>
		private void RemoveDuplication(StudentCollection srcCollection, StudentCollection dstCollection)
		{
			// The loop walks backwards so that RemoveAt(index) does not skip the next element.
			for (int index = dstCollection.Count - 1; index >= 0; index--)
			{
				if (dstCollection[index].Source != MireRa.ClassManager.Model.StoreSource.Local)
				{
					IEnumerable<StudentModel> source = from s in srcCollection
						where s.Id == dstCollection[index].Id
						select s;
					if (source.Count() == 0)
					{
						dstCollection.RemoveAt(index);
						continue;
					}
					dstCollection[index].Name = source.First().Name;
					srcCollection.Remove(source.First());
				}
			}
			foreach (StudentModel src in srcCollection)
			{
				// The Id check also skips a leftover src student whose Id matches a Local student
				// already in dst.
				if ((from s in dstCollection
					where s.Id == src.Id
					select s).Count() == 0)
				{
					// Inserting each one at 0 reverses their order: src leftovers [2, 4] end up as
					// 4, 2 at the front.
					dstCollection.Insert(0, src);
				}
			}
		}

		/// <summary>
		/// Replaces classItem.Students with a new StudentCollection owned by classItem and fills it
		/// from the agent. Locking on classItem keeps two loads into the same object from
		/// interleaving. Any exception is logged and turned into a false result, so the task itself
		/// does not fault.
		/// </summary>
		public Task<bool> InternalLoadRealStudentsAsync(ClassModel classItem)
		{
			if (classItem == null)
			{
				throw new ArgumentNullException("ClassItem must not be null");
			}
			return Task<bool>.Factory.StartNew(delegate
			{
				lock(classItem)
				{
					bool result = true;
					try
					{
						IsLoading = true;
						IEnumerable<StudentModel> realStudents = teacherAgent.GetRealStudents(classItem.Id);
						classItem.Students = new StudentCollection(classItem);
						foreach (StudentModel item in realStudents)
						{
							classItem.Students.Add(item);
						}
					}
					catch (NetException ex)
					{
						Logger.Log.Error("LoadStudents：网络错误", ex);
						result = false;
					}
					catch (NetResultException ex)
					{
						Logger.Log.Error("LoadStudents：接口返回错误", ex);
						result = false;
					}
					catch (Exception ex)
					{
						Logger.Log.Error("LoadStudents：未知错误", ex);
						result = false;
					}
					finally
					{
						IsLoading = false;
					}
					return result;
				}
			});
		}

		/// <summary>
		/// Sends one request for all the listed class Ids. Each entry of the response's "data"
		/// array carries a classId and a content string holding a JSON list of students; those
		/// students are appended to the class with that Id. When "data" is missing or not an array,
		/// data is null and the generic catch returns false.
		/// </summary>
		public Task<bool> InternalLoadVirtualStudentsAsync(List<ClassModel> virtualClassList)
		{
			return Task<bool>.Factory.StartNew(delegate
			{
				bool result = true;
				try
				{
					List<string> classIds = new List<string>();
					foreach (ClassModel virtualClass in virtualClassList)
					{
						classIds.Add(virtualClass.Id);
					}
					IsLoading = true;
					JArray data = teacherAgent.GetJsonVitualStudents(classIds).JObject["data"] as JArray;
					for (int i = 0; i < data.Count; i++)
					{
						ClassModel classModel;
						foreach (ClassModel item in virtualClassList)
						{
							classModel = item;
							if (!classModel.Id.Equals(data[i]["classId"].ToString()))
							{
								continue;
							}
							StudentModel studentModel = new StudentModel();
							string content = data[i]["content"].ToString();
							// Backslashes are removed before parsing, so escaped quotes in the
							// stored text become plain quotes for the deserializer.
							content = content.Replace("\\", "");
							if (!string.IsNullOrEmpty(content))
							{
								List<StudentModel> students = Newtonsoft.Json.JsonConvert.DeserializeObject<List<StudentModel>>(content);
								foreach (StudentModel student in students)
								{
									// Students are appended without clearing, so students already
									// in the list stay.
									classModel.Students.Add(student);
								}
							}
							// Non-Local classes stop here; RefreshCache merges them with the real
							// roster and marks them loaded.
							if (classModel.Source != MireRa.ClassManager.Model.StoreSource.Local)
							{
								break;
							}
							classModel.InitGroup();
							classModel.CloudLoaded = true;
							break;
						}
					}
				}
				catch (NetException ex)
				{
					Logger.Log.Error("LoadVirtualStudents：网络错误", ex);
					result = false;
				}
				catch (NetResultException ex)
				{
					Logger.Log.Error("LoadVirtualStudents：接口返回错误", ex);
					result = false;
				}
				catch (Exception ex)
				{
					Logger.Log.Error("LoadVirtualStudents：未知错误", ex);
					result = false;
				}
				finally
				{
					IsLoading = false;
				}
				return result;
			});
		}

		/// <summary>
		/// Variant that takes students already fetched as JSON, keyed by class Id. It gets the
		/// online class list for virtualClass and assigns Teacher immediately on the calling
		/// thread. It then merges realClasses in as Cloud classes and reloads every class's
		/// students from the agent using the real roster and that class's JSON. The cache is
		/// written at the end.
		/// </summary>
		public bool RefreshCache(Dictionary<string, string> studentsJson, string virtualClass)
		{
			if (refreshingCache)
			{
				return false;
			}
			lock (classesSyncRoot)
			{
				refreshingCache = true;
				try
				{
					teacherAgent.Initialize(user.UserId, cachePath, user.USessionId, user.PlatformCode, realStuQuery, user.LoginPlatformCode);
					// The chained assignment runs the Teacher setter here, so its PropertyChanged
					// is raised on whichever thread called this method.
					TeacherModel teacher = Teacher = teacherAgent.GetOnlineClasses(virtualClass);
					List<ClassModel> realClassModels = realClasses.Select(delegate(IClass s)
					{
						ClassModel classModel = new ClassModel();
						classModel.Id = s.Id;
						classModel.Name = s.Name;
						classModel.Source = MireRa.ClassManager.Model.StoreSource.Cloud;
						return classModel;
					}).ToList();
					teacher.MergeFrom(realClassModels);
					teacher.Init();
					foreach (ClassModel classs in teacher.Classs)
					{
						classs.CloudLoaded = false;
						classs.CacheLoaded = false;
					}
					teacher.CloudLoaded = true;
					foreach (ClassModel @class in teacher.Classs)
					{
						ClassModel classItem = @class;
						// Every class was just marked not CloudLoaded above, so in practice all of
						// them are reloaded.
						if (!classItem.CloudLoaded)
						{
							List<IStudent> realStudents = new List<IStudent>();
							IClass realClass = realClasses.FirstOrDefault((IClass c) => c.Id == classItem.Id);
							if (realClass != null)
							{
								realStudents = realClass.StudentList.ToList();
							}
							// A class with no JSON entry is passed an empty string.
							if (!studentsJson.TryGetValue(classItem.Id, out var studentsJsonOfClass))
							{
								studentsJsonOfClass = string.Empty;
							}
							// Clears and refills the existing collection instead of replacing it,
							// so anything bound to Students keeps the same instance.
							classItem.Students.Clear();
							foreach (StudentModel onlineStudent in teacherAgent.GetOnlineStudents(classItem.Id, realStudents, studentsJsonOfClass))
							{
								classItem.Students.Add(onlineStudent);
							}
							classItem.InitGroup();
							classItem.CloudLoaded = true;
						}
						classItem.HasChanged = false;
					}
					CoreSaveCache(teacher);
					return true;
				}
				finally
				{
					refreshingCache = false;
				}
			}
		}

		/// <summary>
		/// Exceptions from RefreshCache are logged here, so the returned task does not fault from
		/// them, and the bool result is discarded.
		/// </summary>
		internal Task RefreshCacheAsync()
		{
			return Task.Factory.StartNew(delegate
			{
				try
				{
					RefreshCache();
				}
				catch (Exception ex)
				{
					Logger.Log.Error("一次性加载班级失败", ex);
				}
			}, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
		}

		/// <summary>
		/// Online, each class that is both CloudLoaded and HasChanged has its students uploaded;
		/// the class list is uploaded when the teacher changed or any class was saved. A changed
		/// class whose students were never loaded is not uploaded. On an exception the change flags
		/// stay set and false is returned. Offline, nothing goes over the network. The finally
		/// block always attempts a cache write.
		/// </summary>
		public bool Save()
		{
			try
			{
				if (IsOnlineMode)
				{
					bool studentsSaved = false;
					foreach (ClassModel @class in Teacher.Classs)
					{
						if (@class.CloudLoaded && @class.HasChanged)
						{
							studentsSaved = true;
							teacherAgent.SaveOnlineStudents(@class.Id, @class.Students);
							@class.CloudLoaded = true;
						}
					}
					// Uploading students also triggers a class-list upload, even when the
					// teacher's own flag is clear.
					if (Teacher.CloudLoaded && (Teacher.HasChanged || studentsSaved))
					{
						teacherAgent.SaveOnlineClasses(Teacher);
					}
					ResetChange();
					return true;
				}
				return true;
			}
			catch (NetException ex)
			{
				Logger.Log.Error("Save Teacher：网络错误", ex);
				return false;
			}
			catch (NetResultException ex)
			{
				Logger.Log.Error("Save Teacher：接口返回错误", ex);
				return false;
			}
			catch (Exception ex)
			{
				Logger.Log.Error("Save Teacher：未知错误", ex);
				return false;
			}
			finally
			{
				// SaveCache writes only after a successful Load; offline changes are then cleared
				// because the cache is the only store.
				SaveCache();
				if (!IsOnlineMode)
				{
					ResetChange();
				}
			}
		}

		public Task<bool> SaveAsync()
		{
			return Task<bool>.Factory.StartNew(() => Save(), CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
		}

		/// <summary>
		/// IsLoaded guards against writing the empty startup Teacher over an existing cache.
		/// </summary>
		public void SaveCache()
		{
			if (IsLoaded)
			{
				CoreSaveCache(Teacher);
			}
		}

		/// <summary>
		/// Offline, the cache is always written. Online it is written when every class is loaded,
		/// or when more classes are loaded than in the cache with the same class count, or when the
		/// class count differs and is not zero. Example: 5 classes with 3 loaded against a cache of
		/// 5 with 4 loaded is not written; 4 classes against a cache of 5 is written. A teacher
		/// with no classes passes the second test, since 0 loaded equals 0 classes.
		/// </summary>
		public void CoreSaveCache(TeacherModel teacher)
		{
			TeacherModel cacheTeacher = teacherAgent.GetCacheTeacher();
			int loadedCount = CountLoadedClass(teacher);
			int cachedLoadedCount = CountLoadedClass(cacheTeacher);
			if (!IsOnlineMode || loadedCount == teacher.Classs.Count || (loadedCount > cachedLoadedCount && teacher.Classs.Count == cacheTeacher.Classs.Count) || (teacher.Classs.Count > 0 && teacher.Classs.Count != cacheTeacher.Classs.Count))
			{
				teacherAgent.SaveCacheTeacher(teacher.Id, teacher);
			}
		}

		/// <summary>
		/// Counts only classes flagged CloudLoaded; cache-only classes do not count.
		/// </summary>
		private int CountLoadedClass(TeacherModel teacher)
		{
			int count = 0;
			foreach (ClassModel @class in teacher.Classs)
			{
				if (@class.CloudLoaded)
				{
					count++;
				}
			}
			return count;
		}

		public Task SaveCacheAsync()
		{
			return Task.Factory.StartNew(delegate
			{
				SaveCache();
			}, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
		}

		/// <summary>
		/// Clears the teacher flag and every class flag, which is what HasChanged reads.
		/// </summary>
		private void ResetChange()
		{
			Teacher.HasChanged = false;
			foreach (ClassModel @class in Teacher.Classs)
			{
				@class.HasChanged = false;
			}
		}

		/// <summary>
		/// Each get returns a new command, and the task from LoadAsync is not awaited, so its
		/// result is dropped.
		/// </summary>
		public DelegateCommand LoadCommand
		{
			get
			{
				return new DelegateCommand(delegate
				{
					LoadAsync();
				});
			}
		}

		public DelegateCommand SaveCommand
		{
			get
			{
				return new DelegateCommand(delegate
				{
					SaveAsync();
				});
			}
		}

		/// <summary>
		/// The new class gets a name built from the text plus CalcMaxOrder + 1, one group, 60
		/// students and cards starting at 1. It is Local and CloudLoaded, so Save will upload it.
		/// On a confirmed dialog the teacher and the class are marked changed and the last class in
		/// the list is selected. The detail view model is disposed either way.
		/// </summary>
		public DelegateCommand CreateNewClassCommand
		{
			get
			{
				return new DelegateCommand(delegate
				{
					int count = Utils.CalcMaxOrder(Teacher.Classs, (ClassModel item) => item.Name);
					ClassModel newClass = new ClassModel
					{
						Name = $"新建班级{count + 1}",
						GroupCount = 1,
						StudentCount = 60,
						CardNumberStart = 1L,
						Source = MireRa.ClassManager.Model.StoreSource.Local,
						CloudLoaded = true
					};
					newClass.Teacher = Teacher;
					ClassDetailViewModel viewModel = ViewModelLocator.GetInstance().CreateClassDetailViewModel(newClass);
					Notify(ModifyClassNotice, new NotificationEventArgs<ClassDetailViewModel, bool>(string.Empty, viewModel, delegate(bool result)
					{
						if (result)
						{
							newClass.Teacher.HasChanged = true;
							newClass.HasChanged = true;
							if (Teacher.Classs.Count > 0)
							{
								SelectedClass = Teacher.Classs[Teacher.Classs.Count - 1];
							}
						}
						viewModel.Dispose();
					}));
				});
			}
		}

		/// <summary>
		/// On confirmation, the change flag is set on the class that the student reports as its
		/// own.
		/// </summary>
		public DelegateCommand CreateNewStudentCommand
		{
			get
			{
				return new DelegateCommand(delegate
				{
					if (SelectedClass != null)
					{
						StudentModel newStudent = SelectedClass.CreateNewStudent();
						Notify(ModifyStudentNotice, new NotificationEventArgs<StudentModel, bool>(string.Empty, newStudent, delegate(bool result)
						{
							if (result)
							{
								newStudent.Class.HasChanged = true;
							}
						}));
					}
				});
			}
		}

		/// <summary>
		/// Refuses when the class already holds ClassModel.MAX_STUDENTS_COUNT students. Otherwise
		/// it opens the detail dialog with at most 3 new students preselected (only 2 if just two
		/// counts are offered) and card auto-fill on. The Committed handler reads SelectedClass
		/// when the commit happens, not when the dialog opened.
		/// </summary>
		public DelegateCommand CreateNewStudentsCommand
		{
			get
			{
				return new DelegateCommand(delegate
				{
					if (SelectedClass != null)
					{
						if (SelectedClass.Students.Count >= ClassModel.MAX_STUDENTS_COUNT)
						{
							Notify(ShowMessage, new NotificationEventArgs<string, bool>(string.Empty, "班级最大学生数为120，无法再进行学生的添加！", delegate(bool result)
							{
							}));
						}
						else
						{
							ClassDetailViewModel viewModel = ViewModelLocator.GetInstance().CreateClassDetailViewModel(SelectedClass);
							viewModel.NewStudentsCount = Math.Min(3, viewModel.NewStudentsCounts.Count);
							viewModel.AutoFillCard = true;
							viewModel.Committed += delegate
							{
								if (SelectedClass != null)
								{
									SelectedClass.HasChanged = true;
								}
							};
							Notify(CreateNewStudentsNotice, new NotificationEventArgs<ClassDetailViewModel, bool>(string.Empty, viewModel, delegate
							{
								viewModel.Dispose();
							}));
						}
					}
				});
			}
		}

		/// <summary>
		/// The class is selected first so the confirmation applies to it. After removal, the class
		/// that moved into its index is selected, or the new last one. Example: deleting index 3 of
		/// 4 selects index min(3, 2) = 2. Only the teacher flag is set, because the class list
		/// changed.
		/// </summary>
		public DelegateCommand<ClassModel> DeleteClassCommand
		{
			get
			{
				return new DelegateCommand<ClassModel>(delegate(ClassModel classItem)
				{
					if (classItem != null)
					{
						SelectedClass = classItem;
						Notify(RequestNotice, new NotificationEventArgs<string, bool>(string.Empty, "确定删除班级?", delegate(bool result)
						{
							if (result)
							{
								int index = Teacher.Classs.IndexOf(SelectedClass);
								Teacher.Classs.Remove(SelectedClass);
								if (Teacher.Classs.Count > 0)
								{
									SelectedClass = Teacher.Classs[Math.Min(index, Teacher.Classs.Count - 1)];
								}
								else
								{
									SelectedClass = null;
								}
								Teacher.HasChanged = true;
							}
						}));
					}
				});
			}
		}

		public DelegateCommand<StudentModel> ModifyStudentCommand
		{
			get
			{
				return new DelegateCommand<StudentModel>(delegate(StudentModel student)
				{
					if (student != null)
					{
						Notify(ModifyStudentNotice, new NotificationEventArgs<StudentModel, bool>(string.Empty, student, delegate(bool result)
						{
							if (result)
							{
								student.Class.HasChanged = true;
							}
						}));
					}
				});
			}
		}

		/// <summary>
		/// The student is kept in SelectedStudent while the confirmation is open, and on
		/// confirmation it is removed from SelectedClass's list, not from the student's own Class.
		/// </summary>
		public DelegateCommand<StudentModel> DeleteStudentCommand
		{
			get
			{
				return new DelegateCommand<StudentModel>(delegate(StudentModel student)
				{
					if (student != null)
					{
						SelectedStudent = student;
						Notify(RequestNotice, new NotificationEventArgs<string, bool>(string.Empty, "确定删除学生?", delegate(bool result)
						{
							if (result)
							{
								var selectedStudent = SelectedStudent;
								SelectedClass.Students.Remove(selectedStudent);
								SelectedClass.HasChanged = true;
							}
						}));
					}
				});
			}
		}

		public DelegateCommand ModifyGroupCommand
		{
			get
			{
				return new DelegateCommand(delegate
				{
					if (SelectedClass != null)
					{
						Notify(ModifyGroupNotice, new NotificationEventArgs<ClassModel, bool>(string.Empty, SelectedClass, delegate(bool result)
						{
							if (result)
							{
								SelectedClass.HasChanged = true;
							}
						}));
					}
				});
			}
		}

		/// <summary>
		/// A commit marks only the teacher as changed, so Save uploads the class list but no
		/// student lists.
		/// </summary>
		public DelegateCommand ResetTeacherControlerCommand
		{
			get
			{
				return new DelegateCommand(delegate
				{
					if (SelectedClass != null)
					{
						ClassDetailViewModel viewModel = ViewModelLocator.GetInstance().CreateClassDetailViewModel(SelectedClass);
						viewModel.Committed += delegate
						{
							Teacher.HasChanged = true;
						};
						Notify(ResetTeacherControlerNotice, new NotificationEventArgs<ClassDetailViewModel, bool>(string.Empty, viewModel, delegate
						{
							viewModel.Dispose();
						}));
					}
				});
			}
		}

		/// <summary>
		/// A commit marks both the teacher and the selected class as changed, so Save can upload
		/// both the class list and that class's students.
		/// </summary>
		public DelegateCommand ResetClassControlerStartNoticeCommand
		{
			get
			{
				return new DelegateCommand(delegate
				{
					if (SelectedClass != null)
					{
						ClassDetailViewModel viewModel = ViewModelLocator.GetInstance().CreateClassDetailViewModel(SelectedClass);
						viewModel.Committed += delegate
						{
							Teacher.HasChanged = true;
							SelectedClass.HasChanged = true;
						};
						Notify(ResetClassControlerStartNotice, new NotificationEventArgs<ClassDetailViewModel, bool>(string.Empty, viewModel, delegate
						{
							viewModel.Dispose();
						}));
					}
				});
			}
		}

		/// <summary>
		/// The view subscribes to these notices and answers through the callback in the arguments;
		/// the bool it passes decides whether the follow-up runs.
		/// </summary>
		public event EventHandler<NotificationEventArgs<ClassDetailViewModel, bool>> CreateNewStudentsNotice;

		public event EventHandler<NotificationEventArgs<StudentModel, bool>> ModifyStudentNotice;

		public event EventHandler<NotificationEventArgs<ClassModel, bool>> ModifyGroupNotice;

		public event EventHandler<NotificationEventArgs<string, bool>> RequestNotice;

		public event EventHandler<NotificationEventArgs<ClassDetailViewModel, bool>> ModifyClassNotice;

		public event EventHandler<NotificationEventArgs<ClassDetailViewModel, bool>> ResetTeacherControlerNotice;

		public event EventHandler<NotificationEventArgs<ClassDetailViewModel, bool>> ResetClassControlerStartNotice;

		public event EventHandler<NotificationEventArgs<string, bool>> ShowMessage;

		public event EventHandler<NotificationEventArgs> BeginLoadClass;

		/// <summary>
		/// LoadStudents raises this; a true result passed to its callback means retry the load.
		/// </summary>
		public event EventHandler<NotificationEventArgs<bool, bool>> EndLoadClass;

		/// <summary>
		/// Moves the CollectionChanged handler from the old class list to the new one, so only the
		/// current teacher's list can raise IsEmpty.
		/// </summary>
		public TeacherModel Teacher
		{
			get
			{
				return _teacher;
			}
			set
			{
				if (_teacher != null)
				{
					_teacher.Classs.CollectionChanged -= Classs_CollectionChanged;
				}
				_teacher = value;
				if (_teacher != null)
				{
					_teacher.Classs.CollectionChanged += Classs_CollectionChanged;
				}
				RaisePropertyChanged("Teacher");
			}
		}

		/// <summary>
		/// For every kind of change IsEmpty is raised again, because the class count may have
		/// passed through zero.
		/// </summary>
		private void Classs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
			case NotifyCollectionChangedAction.Add:
			case NotifyCollectionChangedAction.Remove:
			case NotifyCollectionChangedAction.Replace:
			case NotifyCollectionChangedAction.Move:
			case NotifyCollectionChangedAction.Reset:
				break;
			}
			RaisePropertyChanged("IsEmpty");
		}

		/// <summary>
		/// Stored and raised on its own; nothing here keeps it in step with SelectedClass.
		/// </summary>
		public int SelectedClassIndex
		{
			get
			{
				return selectedClassIndex;
			}
			set
			{
				selectedClassIndex = value;
				RaisePropertyChanged("SelectedClassIndex");
			}
		}

		public ClassModel SelectedClass
		{
			get
			{
				return selectedClass;
			}
			set
			{
				selectedClass = value;
				RaisePropertyChanged("SelectedClass");
			}
		}

		/// <summary>
		/// Raises BeginLoadClass, loads the students, then raises EndLoadClass with the result. If
		/// the view answers with retry, the whole sequence starts over; otherwise continueWith runs
		/// if given. parent.Result does not throw, because LoadStudentsAsync catches its own
		/// exceptions.
		/// </summary>
		private void LoadStudents(ClassModel classItem, Action continueWith)
		{
			Notify(BeginLoadClass, new NotificationEventArgs());
			LoadStudentsAsync(classItem).ContinueWith(delegate(Task<bool> parent)
			{
				Notify(EndLoadClass, new NotificationEventArgs<bool, bool>(string.Empty, parent.Result, delegate(bool retry)
				{
					if (retry)
					{
						LoadStudents(classItem, continueWith);
					}
					else if (continueWith != null)
					{
						continueWith();
					}
				}));
			});
		}

		/// <summary>
		/// Fetches the class's students and swaps them in on the dispatcher thread, since Students
		/// is bound to the UI. CloudLoaded is set only on success. On a network error, a class not
		/// yet filled from the cache gets the cached students instead, but the result is still
		/// false, so LoadStudents offers a retry.
		/// </summary>
		public Task<bool> LoadStudentsAsync(ClassModel classItem)
		{
			if (classItem == null)
			{
				throw new ArgumentNullException("ClassItem must not be null");
			}
			return Task<bool>.Factory.StartNew(delegate
			{
				lock(classItem)
				{
					bool result = true;
					try
					{
						IsLoading = true;
						IEnumerable<StudentModel> students = teacherAgent.GetOnlineStudents(classItem.Id, classItem.Source);
						Application.Current.Dispatcher.Invoke(new Action(delegate
						{
							classItem.FlushStudents(students);
						}));
						classItem.CloudLoaded = true;
					}
					catch (NetException ex)
					{
						Logger.Log.Error("LoadStudents：网络错误", ex);
						if (!classItem.CacheLoaded)
						{
							TeacherModel cacheTeacher = teacherAgent.GetCacheTeacher();
							ClassModel cacheClass = cacheTeacher.Classs.FirstOrDefault((ClassModel item) => item.Id == classItem.Id);
							if (cacheClass != null)
							{
								Application.Current.Dispatcher.Invoke(new Action(delegate
								{
									classItem.FlushStudents(cacheClass.Students);
								}));
							}
						}
						result = false;
					}
					catch (NetResultException ex)
					{
						Logger.Log.Error("LoadStudents：接口返回错误", ex);
						result = false;
					}
					catch (Exception ex)
					{
						Logger.Log.Error("LoadStudents：未知错误", ex);
						result = false;
					}
					finally
					{
						IsLoading = false;
					}
					return result;
				}
			});
		}

		/// <summary>
		/// Same fetch as LoadStudentsAsync, but it changes Students directly on the task's thread,
		/// calls InitGroup, and has no cache fallback.
		/// </summary>
		public Task<bool> InternalLoadStudentsAsync(ClassModel classItem)
		{
			if (classItem == null)
			{
				throw new ArgumentNullException("ClassItem must not be null");
			}
			return Task<bool>.Factory.StartNew(delegate
			{
				lock(classItem)
				{
					bool result = true;
					try
					{
						IsLoading = true;
						IEnumerable<StudentModel> onlineStudents = teacherAgent.GetOnlineStudents(classItem.Id, classItem.Source);
						classItem.Students.Clear();
						foreach (StudentModel item in onlineStudents)
						{
							classItem.Students.Add(item);
						}
						classItem.InitGroup();
						classItem.CloudLoaded = true;
					}
					catch (NetException ex)
					{
						Logger.Log.Error("LoadStudents：网络错误", ex);
						result = false;
					}
					catch (NetResultException ex)
					{
						Logger.Log.Error("LoadStudents：接口返回错误", ex);
						result = false;
					}
					catch (Exception ex)
					{
						Logger.Log.Error("LoadStudents：未知错误", ex);
						result = false;
					}
					finally
					{
						IsLoading = false;
					}
					return result;
				}
			});
		}

		public bool HasSelectedClass
		{
			get
			{
				return SelectedClass != null;
			}
		}

		/// <summary>
		/// Raises IsCacheEmptyClass because it depends on the selected class's student count.
		/// </summary>
		private void Students_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RaisePropertyChanged("IsCacheEmptyClass");
		}

		/// <summary>
		/// Mirrors a group collection into GroupsFilter while keeping ALL_GROUP_FILTER last. Add
		/// inserts before the final item, Remove removes, and Reset leaves only the sentinel and
		/// selects it. Replace and Move are ignored. Example: [G1, All] plus G2 gives [G1, G2,
		/// All]. Add expects the sentinel to be present already, as after a Reset; on an empty list
		/// Count - 1 would be out of range.
		/// </summary>
		private void Groups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
			case NotifyCollectionChangedAction.Add:
				foreach (object newItem in e.NewItems)
				{
					GroupsFilter.Insert(GroupsFilter.Count - 1, newItem as GroupModel);
				}
				break;
			case NotifyCollectionChangedAction.Remove:
				foreach (object oldItem in e.OldItems)
				{
					GroupsFilter.Remove(oldItem as GroupModel);
				}
				break;
			case NotifyCollectionChangedAction.Reset:
				GroupsFilter.Clear();
				GroupsFilter.Add(ALL_GROUP_FILTER);
				SelectedGoupFilter = ALL_GROUP_FILTER;
				break;
			case NotifyCollectionChangedAction.Replace:
			case NotifyCollectionChangedAction.Move:
				break;
			}
		}

		/// <summary>
		/// Also holds the student while its delete confirmation is open.
		/// </summary>
		public StudentModel SelectedStudent
		{
			get
			{
				return selectedStudent;
			}
			set
			{
				selectedStudent = value;
				RaisePropertyChanged("SelectedStudent");
			}
		}

		public ObservableCollection<GroupModel> GroupsFilter
		{
			get
			{
				return _groupsFilter;
			}
			set
			{
				_groupsFilter = value;
				RaisePropertyChanged("GroupsFilter");
			}
		}

		/// <summary>
		/// Installs a filter on the default collection view of the currently selected class's
		/// students. The filter reads SelectedGoupFilter each time it runs, but it is only
		/// installed on the class selected at this moment, and only when both values are non-null.
		/// </summary>
		public GroupModel SelectedGoupFilter
		{
			get
			{
				return _selectedGoupFilter;
			}
			set
			{
				_selectedGoupFilter = value;
				RaisePropertyChanged("SelectedGoupFilter");
				if (SelectedGoupFilter != null && SelectedClass != null)
				{
					ICollectionView defaultView = CollectionViewSource.GetDefaultView(SelectedClass.Students);
					if (defaultView.CanFilter)
					{
						defaultView.Filter = delegate(object item)
						{
							StudentModel studentModel = item as StudentModel;
							// Groups are compared by reference, so a different GroupModel with the
							// same name does not match.
							return SelectedGoupFilter == ALL_GROUP_FILTER || studentModel.Group == SelectedGoupFilter;
						};
					}
				}
			}
		}

		public bool IsOnlineMode
		{
			get
			{
				return isOnlineMode;
			}
			set
			{
				isOnlineMode = value;
				RaisePropertyChanged("IsOnlineMode");
			}
		}

		/// <summary>
		/// Set by Load once a teacher is in place; SaveCache checks it before writing.
		/// </summary>
		public bool IsLoaded { get; set; }

		/// <summary>
		/// PropertyChanged is raised only when the value actually flips; it also raises IsEmpty,
		/// which depends on it. The flag is shared by every loader.
		/// </summary>
		public bool IsLoading
		{
			get
			{
				return isLoading;
			}
			private set
			{
				if (value != isLoading)
				{
					isLoading = value;
					RaisePropertyChanged("IsLoading");
					RaisePropertyChanged("IsEmpty");
				}
			}
		}

		/// <summary>
		/// True only when no load is running and Teacher is null or has no classes.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				if ((Teacher != null && Teacher.Classs.Count != 0) || IsLoading)
				{
					return false;
				}
				return true;

			}
		}

		/// <summary>
		/// True only offline, for a selected class that is not CloudLoaded and has no students. The
		/// type test also covers a null SelectedClass.
		/// </summary>
		public bool IsCacheEmptyClass
		{
			get
			{
				if (!IsOnlineMode && SelectedClass is ClassModel && !SelectedClass.CloudLoaded)
				{
					return SelectedClass.Students.Count == 0;
				}
				return false;
			}
		}

		/// <summary>
		/// True when the teacher or any single class is flagged; changes to students show up only
		/// through their class's flag.
		/// </summary>
		public bool HasChanged
		{
			get
			{
				if (Teacher.HasChanged)
				{
					return true;
				}
				foreach (ClassModel @class in Teacher.Classs)
				{
					if (@class.HasChanged)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Puts the cache beside the executing assembly. Example: userId "42" gives &lt;assembly
		/// folder&gt;\Users\42\ClassesInfo.Dat. The separators are fixed backslashes.
		/// </summary>
		public static string BuildCachePath(string userId)
		{
			return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), $"Users\\{userId}\\ClassesInfo.Dat");
		}

		/// <summary>
		/// Orders students by name using one key per character. If either side is null the result
		/// is 1. A blank y sorts x after, and a blank x sorts before. Otherwise the first differing
		/// key over the common length decides; if all match, the shorter name comes first. Example:
		/// "ab" against "abc" matches for two characters, and the length difference of -1 returns
		/// -1.
		/// </summary>
		public class StudentComparer : IComparer<StudentModel>
		{
			public int Compare(StudentModel x, StudentModel y)
			{
				try
				{
					if (x == null || y == null)
					{
						return 1;
					}
					if (string.IsNullOrWhiteSpace(y.Name))
					{
						return 1;
					}
					if (string.IsNullOrWhiteSpace(x.Name))
					{
						return -1;
					}
					int commonLength = Math.Min(x.Name.Length, y.Name.Length);
					for (int i = 0; i < commonLength; i++)
					{
						int oneCharSpell = GetSpellByOneChar(x.Name[i]);
						int oneCharSpell2 = GetSpellByOneChar(y.Name[i]);
						if (oneCharSpell > oneCharSpell2)
						{
							return 1;
						}
						if (oneCharSpell2 > oneCharSpell)
						{
							return -1;
						}
					}
					int lengthDifference = x.Name.Length - y.Name.Length;
					if (lengthDifference > 0)
					{
						return 1;
					}
					if (lengthDifference == 0)
					{
						return 0;
					}
					return -1;
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}

			/// <summary>
			/// Gives a sort key for one character based on its bytes in Encoding.Default. With two
			/// or more bytes, the first two form a 16-bit code: a code inside bracket i returns 200
			/// + i, and a code outside every bracket returns 0. Single-byte values from 95 to 122
			/// drop by 32, so ASCII lowercase letters compare like uppercase (97 becomes 65). Every
			/// other byte is returned as it is.
			/// </summary>
			private static int GetSpellByOneChar(char onechar)
			{
				string s = onechar.ToString();
				byte[] bytes = Encoding.Default.GetBytes(s);
				if (bytes.Length > 1)
				{
					byte leadByte = bytes[0];
					byte trailByte = bytes[1];
					// Lead byte times 256 plus trail byte. Example: lead 200, trail 10 gives
					// 51210, which lies in [50906, 51387), so i is 16 and the key is 216.
					int code = (leadByte << 8) + trailByte;
					int[] bracketStarts = new int[26]
					{
						45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 48119,
						49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218,
						52698, 52698, 52698, 52980, 53689, 54481
					};
					for (int i = 0; i < 26; i++)
					{
						// The last bracket has no following start, so 55290 closes it.
						int bracketEnd = 55290;
						if (i != 25)
						{
							bracketEnd = bracketStarts[i + 1];
						}
						// Each bracket is half-open, [bracketStarts[i], bracketStarts[i+1]). Brackets with equal
						// neighbouring bounds are empty and can never match.
						if (bracketStarts[i] <= code && code < bracketEnd)
						{
							return i + 200;
						}
					}
					return 0;
				}
				if (bytes[0] > 94 && bytes[0] < 123)
				{
					return bytes[0] - 32;
				}
				return bytes[0];
			}
		}
	}
}
