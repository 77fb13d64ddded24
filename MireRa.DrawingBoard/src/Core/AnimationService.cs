/*
 * Keeps the page's list of item animations, each tagged with a group number (AnimationIndex), and
 * turns them into WPF storyboards. Editing calls add models, and DeleteItem, ModifyAnimation,
 * ComponsitAnimation and SortAnimation renumber groups after removals so numbering starts at 1
 * without gaps. Playback either builds one storyboard for all groups, each group starting one
 * second after the previous, or plays one group per BeginItemsAnimation call, tracked by
 * currentItemBeginIndex and IsComplete and stepped back by BackoffAnimation. CaseAnimation picks a
 * builder from the model's type and name, and each builder appends a key-frame animation of
 * opacity or vertical offset to a given storyboard. Page transitions run separately on a whole
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MireRa.CommonUtils.Logger;
using MireRa.DrawingBoard.Core.Model;

namespace MireRa.DrawingBoard.Core
{
    public class AnimationService
    {
        /// <summary>
        /// Invoked with true when a full preview's storyboard completes or a preview finds nothing
        /// to play, and also right after SortPreviewAllAnimation starts its storyboard.
        /// </summary>
        public NotifyButtonEnableDelegate NotifyButtonEnable;
        /// <summary>
        /// Used by ComponsitAnimation to look up the members of a grouped item.
        /// </summary>
        private DesignerCanvas designerCanvas;

        /// <summary>
        /// Items that BeginItemsAnimation found Collapsed or Hidden and made visible;
        /// BackoffAnimation hides these again when it steps back over their group.
        /// </summary>
        private List<DesignerItem> lstHiddenItem = new List<DesignerItem>();
        /// <summary>
        /// Start offset in seconds passed to every key-frame builder; within this class it is only
        /// ever assigned 0, so key frames start at each timeline's own zero and the spacing between
        /// groups comes from BeginTime instead.
        /// </summary>
        private double dKeyTime;
        public delegate void NotifyButtonEnableDelegate(Boolean isenable);

        /// <summary>
        /// Starts at 1; DeleteItem lowers it by one for every group that a deletion leaves empty.
        /// </summary>
        private int _animationIndex = 1;
        public int AnimationIndex
        {
            get { return _animationIndex; }
            set { _animationIndex = value; }
        }
        private int _groupkey = 1;
        public int Groupkey
        {
            get { return _groupkey; }
            set { _groupkey = value; }
        }

        private List<AnimationModel> _listAnimationModel;
        /// <summary>
        /// The getter recreates an empty list if null was assigned, so callers never receive null.
        /// </summary>
        public List<AnimationModel> ListAnimationModel
        {
            get
            {
                if (_listAnimationModel == null)
                {
                    _listAnimationModel = new List<AnimationModel>();
                }

                return _listAnimationModel;
            }

            set { _listAnimationModel = value; }
        }

        public AnimationService(DesignerCanvas canvas)
        {
            designerCanvas = canvas;
            ListAnimationModel = new List<AnimationModel>();
        }

        /// <summary>
        /// Zero-based position of the next group BeginItemsAnimation will play, counted in the
        /// groups sorted by AnimationIndex, not the AnimationIndex value itself.
        /// </summary>
        public int currentItemBeginIndex = 0;
        /// <summary>
        /// Set by BeginItemsAnimation once the last group has started; cleared by BackoffAnimation.
        /// </summary>
        public bool IsComplete = false;
        /// <summary>
        /// Extra vertical travel for fly animations, stored by each playback entry point before it
        /// builds any animation.
        /// </summary>
        private double FlyHeight;
        #region 预览

        /// <summary>
        /// 预览本页全部动画
        /// </summary>
        /// <param name="flyHeight"></param>
        public void PreviewItemsAnimation(double flyHeight)
        {
            try
            {
                FlyHeight = flyHeight;
                dKeyTime = 0;
                Storyboard stb = new Storyboard();
                double keyTime = 0;
                // Only models whose item is selected take part; GroupBy keeps groups in order of
                // their first model in the list, so this plays in list order, not sorted by
                // AnimationIndex as SortPreviewAllAnimation does.
                var lists = ListAnimationModel.Where(q => q.AnimationItem.IsSelected).GroupBy(q => q.AnimationIndex);

                stb.Completed -= sb_Completed;
                stb.Completed += sb_Completed;
                if (lists.ToList().Count > 0)
                {
                    for (int i = 0; i < lists.ToList().Count; i++)
                    {
                        foreach (var item in lists.ToList()[i])
                        {
                            // The builder appends to the item's own storyboard and only its first
                            // child is used below; if no builder matched (type None or an unknown
                            // name) and that storyboard was empty, indexing Children[0] throws and
                            // the catch only logs it.
                            CaseAnimation(item, item.ItemStoryboard);

                            var timeline = item.ItemStoryboard.Children[0];
                            // Groups are one second apart: the first starts at 0 s, the second at
                            // 1 s, and so on, while each built animation lasts 0.5 s, or 1 s for
                            // fade in and out.
                            timeline.BeginTime = TimeSpan.FromSeconds(keyTime);
                            // Stop returns each animated property to its base value when its
                            // timeline ends, so previewing leaves items as they were.
                            timeline.FillBehavior = FillBehavior.Stop;
                            stb.Children.Add(timeline);
                        }
                        keyTime++;
                    }
                    // Stop on the parent too, so after the last group ends everything reverts and
                    // Completed fires to re-enable the button.
                    stb.FillBehavior = FillBehavior.Stop;
                    stb.Begin();
                }
                else
                {
                    // With nothing to play no Completed event will come, so the button is
                    // re-enabled here.
                    if (NotifyButtonEnable != null)
                        NotifyButtonEnable(true);
                }
            }
            catch (Exception ex)
            {
                Log.Error("PreviewItemsAnimation Error[{0}].", ex.Message);
            }
        }

        private void sb_Completed(object sender, EventArgs e)
        {
            if (NotifyButtonEnable != null)
                NotifyButtonEnable(true);
        }

        /// <summary>
        /// 分组排序
        /// </summary>
        /// <returns></returns>
        public List<AnimationModel> SortAnimation()
        {
            // lst is the same list object as ListAnimationModel and the models are shared, so the
            // renumbering below changes the stored models as well.
            var lst = ListAnimationModel;
            var indexes = lst.Select(q => q.AnimationIndex).Distinct().ToList();
            foreach (var am in lst)
            {
                // Renumbers by order of first appearance, not by value: indexes 3,1,3,5 give
                // distinct [3,1,5] and new indexes 1,2,1,3.
                am.AnimationIndex = indexes.IndexOf(am.AnimationIndex) + 1;
            }
            // The comparer decides which models stay in the returned list; ListAnimationModel
            // itself keeps every model.
            lst = lst.Distinct(new List_User_DistinctBy_AnimationIndex()).ToList();
            lst = ChangedIndex(lst);
            return lst;
        }

        /// <summary>
        /// 分组排序
        /// </summary>
        /// <returns></returns>
        private List<AnimationModel> ChangedIndex(List<AnimationModel> am)
        {
            // Gives each position its own number 1..n, so every model in the given list ends up in
            // a separate group; the same list is changed and returned.
            for (int i = 0; i < am.Count; i++)
            {
                am[i].AnimationIndex = i + 1;
            }
            return am;
        }

        /// <summary>
        /// 新添加动画
        /// </summary>
        /// <param name="animationModel"></param>
        public void CreateAnimation(AnimationModel animationModel)
        {
            dKeyTime = 0;
            // A model named "无" is not stored, so choosing it creates nothing.
            if (animationModel.AnimationName == "无")
            {
                return;
            }
            ListAnimationModel.Add(animationModel);
            // Stop so the item's timeline does not hold its final values after a preview.
            animationModel.ItemStoryboard.FillBehavior = FillBehavior.Stop;
        }

        /// <summary>
        /// 修改动画
        /// </summary>
        /// <param name="animationModel"></param>
        public void ModifyAnimation(AnimationModel animationModel)
        {
            try
            {
                // "无" on an existing model means removal; any other name keeps the model and only
                // resets its storyboard.
                if (animationModel.AnimationName == "无")
                {
                    if (ListAnimationModel.Count > 0)
                    {
                        // Remove matches by the model's Equals and does nothing if the model is
                        // absent.
                        ListAnimationModel.Remove(animationModel);
                        //重新设置标题
                        if (ListAnimationModel.Where(q => q.AnimationIndex == animationModel.AnimationIndex).ToList().Count == 0)
                        {
                            // Only when the removed model was the last of its group: removing the
                            // only model of group 2 among groups 1,2,3 turns group 3 into 2.
                            foreach (var item in ListAnimationModel.Where(q => q.AnimationIndex > animationModel.AnimationIndex))
                            {
                                item.AnimationIndex--;
                            }
                        }
                    }
                }
                else
                {
                    // Clearing makes the next preview rebuild the animation from the model's
                    // current name, since preview reads only Children[0] and would otherwise reuse
                    // the old timeline.
                    animationModel.ItemStoryboard.Children.Clear();
                    animationModel.ItemStoryboard.FillBehavior = FillBehavior.Stop;
                }
            }
            catch (Exception ex)
            {
                Log.Error("PreviewItemsAnimation Error[{0}].", ex.Message);
            }
        }

        /// <summary>
        /// 删除Item
        /// </summary>
        /// <param name="lstDesItem"></param>
        public void DeleteItem(List<DesignerItem> lstDesItem)
        {
            try
            {
                if (lstDesItem != null)
                {
                    foreach (var item in lstDesItem)
                    {
                        // Copied before removal so the groups the item used can still be checked
                        // afterwards.
                        var s = ListAnimationModel.Where(q => q.AnimationItem.Equals(item)).ToList();
                        // Each group the item used that is left empty shifts later groups down by
                        // one, and AnimationIndex, the next free index, shifts with it.
                        ListAnimationModel.RemoveAll(t => t.AnimationItem.Equals(item));
                        if (s.Count > 0)
                        {
                            // Descending order matters: with groups 1 to 5 and groups 2 and 4
                            // emptied, doing 4 first turns 5 into 4, then 2 turns 3 and 4 into 2
                            // and 3, giving 1,2,3; ascending would move the former group 5 into
                            // slot 4 and then skip 4 as occupied, leaving a gap at 3.
                            foreach (int index in s.Select(n => n.AnimationIndex).Distinct().OrderByDescending(n => n).ToList())
                            {
                                // A group still holding another item's models keeps its number.
                                if (ListAnimationModel.Any(q => q.AnimationIndex == index))
                                    continue;
                                foreach (var am in ListAnimationModel.Where(q => q.AnimationIndex > index).ToList())
                                {
                                    am.AnimationIndex = am.AnimationIndex - 1;
                                }
                                AnimationIndex = AnimationIndex - 1;
                            }
                        }


                        // The item's content is dropped once its animations are gone, and a full
                        // garbage collection is forced for each deleted item.
                        item.Content = null;
                        GC.Collect();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("PreviewItemsAnimation Error[{0}].", ex.Message);
            }
        }

      
        /// <summary>
        /// Dispatches by the model's type, then by its name, to one builder that appends to the
        /// given storyboard; type None, unknown types and unknown names add nothing.
        /// </summary>
        private void CaseAnimation(AnimationModel animationModel, Storyboard boradShowUp)
        {
            switch (animationModel.AnimationType)
            {
                case AnimationType.None:
                    break;
                case AnimationType.ShowUp:
                    ShowUpCaseAnimation(animationModel.AnimationName, animationModel.AnimationItem, boradShowUp);
                    break;
                case AnimationType.Stress:
                    StressCaseAnimation(animationModel.AnimationName, animationModel.AnimationItem, boradShowUp);
                    break;
                case AnimationType.Disappear:
                    DispperCaseAnimation(animationModel.AnimationName, animationModel.AnimationItem, boradShowUp);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// 得到分组的数量
        /// </summary>
        /// <returns></returns>
        public int GetAnimationGroupCount()
        {
            var count = 0;
            try
            {
                // Number of distinct AnimationIndex values, 0 for an empty list; the sort does not
                // change the count, and the count stays 0 if the query throws.
                count =
                    ListAnimationModel.OrderBy(s => s.AnimationIndex)
                        .ToList()
                        .GroupBy(q => q.AnimationIndex)
                        .ToList()
                        .Count;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return count;
        }

        /// <summary>
        /// 正向执行
        /// </summary>
        /// <param name="flyHeight"></param>
        public void BeginItemsAnimation(double flyHeight)
        {
            try
            {
                FlyHeight = flyHeight;
                // Groups come sorted by AnimationIndex, so position 0 is the lowest group number.
                var lists =
                        ListAnimationModel.OrderBy(s => s.AnimationIndex)
                            .ToList()
                            .GroupBy(q => q.AnimationIndex);

                if (lists.ToList().Count > 0)
                {
                    // Past the last group nothing plays and IsComplete is only set.
                    if (currentItemBeginIndex < lists.ToList().Count)
                    {
                        var stb = new Storyboard();
                        foreach (var item in lists.ToList()[currentItemBeginIndex])
                        {
                            // Items that were not visible are remembered so stepping back can hide
                            // them again; an item is added again each time it is found hidden.
                            if (item.AnimationItem.Visibility == Visibility.Collapsed ||
                                item.AnimationItem.Visibility == Visibility.Hidden)
                            {
                                lstHiddenItem.Add(item.AnimationItem);
                            }

                            // Made visible before the animation begins so fly-in and fade-in can
                            // be seen.
                            item.AnimationItem.Visibility = Visibility.Visible;

                            // Builds into a fresh storyboard, not the model's ItemStoryboard, so
                            // the timelines used by preview are left alone.
                            CaseAnimation(item, stb);
                            // HoldEnd keeps final values after the step, so a faded-out item stays
                            // at 0.01 opacity after its group has played.
                            stb.FillBehavior = FillBehavior.HoldEnd;
                        }


                        stb.Begin();
                        // Example: with 3 groups, successive calls play positions 0, 1 and 2, and
                        // after the third IsComplete is true.
                        currentItemBeginIndex++;
                        if (currentItemBeginIndex >= lists.ToList().Count)
                        {
                            IsComplete = true;
                        }
                    }
                    else
                    {
                        IsComplete = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("PreviewItemsAnimation Error[{0}].", ex.Message);
            }
        }

        public void SetHiddenItem()
        {
        }

        /// <summary>
        /// 回退动画
        /// </summary>
        public void BackoffAnimation()
        {
            if (currentItemBeginIndex >= 0)
            {
                if (currentItemBeginIndex > 0)
                {
                    // After groups 0 and 1 were played the index is 2; stepping back makes it 1,
                    // the group just played, which is then hidden again below.
                    currentItemBeginIndex--;
                }
                else if (currentItemBeginIndex == 0)
                {
                    // At 0 the index wraps to the last group; with no groups nothing is done.
                    currentItemBeginIndex = GetAnimationGroupCount() - 1;
                    if (currentItemBeginIndex < 0)
                    {
                        currentItemBeginIndex = 0;
                        return;
                    }
                }

                // Any step back leaves at least one group to replay.
                if (IsComplete)
                {
                    IsComplete = false;
                }


                // Same sorted grouping as BeginItemsAnimation, so the position matches the group
                // played there.
                var list = 
                        ListAnimationModel.OrderBy(s => s.AnimationIndex)
                            .ToList()
                            .GroupBy(q => q.AnimationIndex).ToList()[currentItemBeginIndex];
                foreach (var am in list)
                {
                    // Only items that were hidden before playback are hidden again; items that
                    // were already visible stay visible, and no animation is reversed.
                    if (lstHiddenItem.Contains(am.AnimationItem))
                        am.AnimationItem.Visibility = Visibility.Hidden;
                }
                
            }
        }

        /// <summary>
        /// 分组排序预览动画
        /// </summary>
        /// <param name="flyheight"></param>
        public void SortPreviewAllAnimation(double flyheight)
        {
            try
            {
                FlyHeight = flyheight;
                // Unlike PreviewItemsAnimation, every model takes part regardless of selection, in
                // AnimationIndex order.
                var lists =
                     ListAnimationModel.OrderBy(s => s.AnimationIndex)
                            .ToList()
                            .GroupBy(q => q.AnimationIndex);



                var stb = new Storyboard();
                double keyTime = 0;
                stb.Completed -= sb_Completed;
                stb.Completed += sb_Completed;
                if (lists.ToList().Count > 0)
                {
                    for (int i = 0; i < lists.ToList().Count; i++)
                    {
                        foreach (var item in lists.ToList()[i])
                        {
                            CaseAnimation(item, item.ItemStoryboard);
                            var timeline = item.ItemStoryboard.Children[0];
                            timeline.BeginTime = TimeSpan.FromSeconds(keyTime);
                            timeline.FillBehavior = FillBehavior.Stop;
                            stb.Children.Add(timeline);
                        }
                        keyTime++;
                    }
                    stb.FillBehavior = FillBehavior.Stop;
                    stb.Begin();
                }

                // Runs whether or not anything started, so with groups present the callback fires
                // now and again later from sb_Completed.
                if (NotifyButtonEnable != null)
                    NotifyButtonEnable(true);
            }
            catch (Exception ex)
            {
                Log.Error("PreviewItemsAnimation Error[{0}].", ex.Message);
            }
        }

        /// <summary>
        /// Marks the model equal to currentAM as focused and clears the flag on every other model;
        /// the grouping only sets the visiting order.
        /// </summary>
        private void CurrentBeginItem(AnimationModel currentAM)
        {
            var listgroup =
                     ListAnimationModel.OrderBy(s => s.AnimationIndex)
                            .ToList()
                            .GroupBy(q => q.AnimationIndex);
            for (int i = 0; i < listgroup.ToList().Count; i++)
            {
                foreach (var item in listgroup.ToList()[i])
                {
                    if (item.Equals(currentAM))
                    {
                        item.IsFocused = true;
                    }
                    else
                    {
                        item.IsFocused = false;
                    }
                }
            }
        }

        #endregion 预览

        #region 逻辑

        /// <summary>
        /// 组合动画时删除旧的DesignerItem动画
        /// </summary>
        /// <param name="dItem"></param>
        public void ComponsitAnimation(DesignerItem dItem)
        {
            // The group members of dItem come from the canvas's selection service, and every model
            // animating one of them is removed.
            List<DesignerItem> lstGroupItem = designerCanvas.SelectionService.GetGroupMembers(dItem).Cast<DesignerItem>().ToList();
            bool isRemove = false;
            foreach (DesignerItem groupItem in lstGroupItem)
            {
                var s = ListAnimationModel.Where(q => q.AnimationItem.Equals(groupItem));
                if (s.ToList().Count > 0)
                {
                    isRemove = true;
                    foreach (AnimationModel item in s.ToList())
                    {
                        ListAnimationModel.Remove(item);
                    }
                }
            }

            //将剩余的删除之后 重排
            if (isRemove)
            {
                // Renumbers the remaining groups from 1 in their existing order, keeping models
                // that shared an index together.
                var indexes = ListAnimationModel.Select(q => q.AnimationIndex).Distinct().OrderBy(n => n).ToList();
                for (int i = 0; i < ListAnimationModel.Count; i++)
                {
                    // Example: remaining groups 1,3,4 become 1,2,3; indexes.IndexOf(3) is 1, so
                    // models of group 3 get 2.
                    ListAnimationModel[i].AnimationIndex = indexes.IndexOf(ListAnimationModel[i].AnimationIndex) + 1;
                }
            }
        }

        /// <summary>
        /// 出现类型动画
        /// </summary>
        /// <param name="name"></param>
        /// <param name="desiItem"></param>
        /// <param name="sb"></param>
        private void ShowUpCaseAnimation(string name, DesignerItem desiItem, Storyboard sb)
        {
            // "飞入" goes to BeginFLyIn and "淡入" to BeginFadeIn; any other name adds nothing.
            switch (name)
            {
                case "无":
                    break;
                case "飞入":
                    BeginFLyIn(desiItem, sb);
                    break;

                case "淡入":
                    BeginFadeIn(desiItem, sb);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 强调类型动画
        /// </summary>
        /// <param name="name"></param>
        /// <param name="desiItem"></param>
        /// <param name="sb"></param>
        private void StressCaseAnimation(string name, DesignerItem desiItem, Storyboard sb)
        {
            // "闪烁" goes to BeginFlash and "淡入淡出" to BeginFadeInAndOut; any other name adds
            // nothing.
            switch (name)
            {
                case "无":
                    break;
                case "闪烁":
                    BeginFlash(desiItem, sb);
                    break;

                case "淡入淡出":
                    BeginFadeInAndOut(desiItem, sb);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 消失类型动画
        /// </summary>
        /// <param name="name"></param>
        /// <param name="desiItem"></param>
        /// <param name="sb"></param>
        private void DispperCaseAnimation(string name, DesignerItem desiItem, Storyboard sb)
        {
            // "飞出" goes to BeginFLyOut and "淡出" to BeginFadeOut; any other name adds nothing.
            switch (name)
            {
                case "无":
                    break;
                case "飞出":
                    BeginFLyOut(desiItem, sb);
                    break;

                case "淡出":
                    BeginFadeOut(desiItem, sb);
                    break;

                default:
                    break;
            }
        }

        //飞入
        private void BeginFLyIn(DesignerItem desiItem, Storyboard sb)
        {
            // Starts FlyHeight plus the item's height below its place (positive Y is downward) and
            // ends at offset 0; FlyHeight 600 with a 100-high item starts 700 below.
            var height = FlyHeight;
            Fly(height + desiItem.ItemArrangementModel.Height, 0, sb, desiItem, dKeyTime);
        }

        //淡入
        private void BeginFadeIn(DesignerItem desiItem, Storyboard sb)
        {
            // From 0.01 to full opacity over 0.5 s.
            Fade(0.01, 1, sb, desiItem, dKeyTime);
        }

        //淡出
        private void BeginFadeOut(DesignerItem desiItem, Storyboard sb)
        {
            Fade(1, 0.01, sb, desiItem, dKeyTime);
        }

        //飞出
        private void BeginFLyOut(DesignerItem desiItem, Storyboard sb)
        {
            var height = FlyHeight;
            // Reverse of fly-in: from offset 0 down to FlyHeight plus the item's height.
            Fly(0, height + desiItem.ItemArrangementModel.Height, sb, desiItem, dKeyTime);
        }

        //闪烁
        private void BeginFlash(DesignerItem desiItem, Storyboard sb)
        {
            // Alternates full opacity and 0.3.
            Flash(0.3, 1, sb, desiItem, dKeyTime);
        }

        //淡入淡出
        private void BeginFadeInAndOut(DesignerItem desiItem, Storyboard sb)
        {
            // Fades in, dips almost out and returns within one second.
            FadeInAndOut(0.01, 1, sb, desiItem, dKeyTime);
        }

        /// <summary>
        /// Appends a two-frame animation moving TranslateTransform.Y from value1 at keyTime to
        /// value2 half a second later. The path needs the target's RenderTransform to be a
        /// TransformGroup whose child at index 1 is a TranslateTransform; otherwise WPF cannot
        /// resolve it when the storyboard begins.
        /// </summary>
        public void Fly(double value1, double value2, Storyboard sb, DependencyObject targetObject, double keyTime = 0)
        {
            DoubleAnimationUsingKeyFrames animation1 = new DoubleAnimationUsingKeyFrames();

            EasingDoubleKeyFrame animationOne = new EasingDoubleKeyFrame();
            animationOne.Value = value1;
            animationOne.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(keyTime));

            EasingDoubleKeyFrame animationTwo = new EasingDoubleKeyFrame();
            animationTwo.Value = value2;
            animationTwo.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds((keyTime + 0.5)));
            animation1.KeyFrames.Add(animationOne);
            animation1.KeyFrames.Add(animationTwo);

            Storyboard.SetTarget(animation1, targetObject);
            Storyboard.SetTargetProperty(animation1, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(TranslateTransform.Y)"));

            sb.Children.Add(animation1);
        }

        /// <summary>
        /// Two frames on Opacity: value1 at keyTime and value2 half a second later; the target is
        /// set after adding to the storyboard, which is fine as long as it happens before Begin.
        /// </summary>
        private void Fade(double value1, double value2, Storyboard sb, DependencyObject targetObject, double keyTime = 0)
        {
            DoubleAnimationUsingKeyFrames animation1 = new DoubleAnimationUsingKeyFrames();

            EasingDoubleKeyFrame animationOne = new EasingDoubleKeyFrame();
            animationOne.Value = value1;
            animationOne.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(keyTime));

            EasingDoubleKeyFrame animationTwo = new EasingDoubleKeyFrame();
            animationTwo.Value = value2;
            animationTwo.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds((keyTime + 0.5)));
            animation1.KeyFrames.Add(animationOne);
            animation1.KeyFrames.Add(animationTwo);

            sb.Children.Add(animation1);
            Storyboard.SetTarget(animation1, targetObject);
            Storyboard.SetTargetProperty(animation1, new PropertyPath("(UIElement.Opacity)"));
        }

        /// <summary>
        /// Frames at keyTime plus 0.1 through 0.5 alternate value2, value1, value2, value1, value2,
        /// which with BeginFlash is 1, 0.3, 1, 0.3, 1. No frame sits at keyTime itself, so the
        /// first 0.1 s eases from the current opacity to the first value.
        /// </summary>
        private void Flash(double value1, double value2, Storyboard sb, DependencyObject targetObject, double keyTime = 0)
        {
            DoubleAnimationUsingKeyFrames animation1 = new DoubleAnimationUsingKeyFrames();

            EasingDoubleKeyFrame animationOne = new EasingDoubleKeyFrame();
            animationOne.Value = value2;
            animationOne.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds((keyTime + 0.1)));
            EasingDoubleKeyFrame animationTwo = new EasingDoubleKeyFrame();
            animationTwo.Value = value1;
            animationTwo.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds((keyTime + 0.2)));
            EasingDoubleKeyFrame animation3 = new EasingDoubleKeyFrame();
            animation3.Value = value2;
            animation3.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds((keyTime + 0.3)));
            EasingDoubleKeyFrame animation4 = new EasingDoubleKeyFrame();
            animation4.Value = value1;
            animation4.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds((keyTime + 0.4)));
            EasingDoubleKeyFrame animation5 = new EasingDoubleKeyFrame();
            animation5.Value = value2;
            animation5.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds((keyTime + 0.5)));

            animation1.KeyFrames.Add(animationOne);
            animation1.KeyFrames.Add(animationTwo);
            animation1.KeyFrames.Add(animation3);
            animation1.KeyFrames.Add(animation4);
            animation1.KeyFrames.Add(animation5);
            sb.Children.Add(animation1);

            Storyboard.SetTarget(animation1, targetObject);
            Storyboard.SetTargetProperty(animation1, new PropertyPath("(UIElement.Opacity)"));
        }

        /// <summary>
        /// Frames: value1 at keyTime, value2 at +0.5 s, value1 at +0.75 s, value2 at +1 s; with
        /// 0.01 and 1 the item ends fully visible.
        /// </summary>
        private void FadeInAndOut(double value1, double value2, Storyboard sb, DependencyObject targetObject, double keyTime = 0)
        {
            DoubleAnimationUsingKeyFrames animation1 = new DoubleAnimationUsingKeyFrames();

            EasingDoubleKeyFrame animationOne = new EasingDoubleKeyFrame();
            animationOne.Value = value1;
            animationOne.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(keyTime));

            EasingDoubleKeyFrame animationTwo = new EasingDoubleKeyFrame();
            animationTwo.Value = value2;
            animationTwo.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds((keyTime + 0.5)));

            EasingDoubleKeyFrame animationThree = new EasingDoubleKeyFrame();
            animationThree.Value = value1;
            animationThree.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds((keyTime + 0.75)));

            EasingDoubleKeyFrame animationFour = new EasingDoubleKeyFrame();
            animationFour.Value = value2;
            animationFour.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds((keyTime + 1)));

            animation1.KeyFrames.Add(animationOne);
            animation1.KeyFrames.Add(animationTwo);
            animation1.KeyFrames.Add(animationThree);
            animation1.KeyFrames.Add(animationFour);
            sb.Children.Add(animation1);

            Storyboard.SetTarget(animation1, targetObject);
            Storyboard.SetTargetProperty(animation1, new PropertyPath("(UIElement.Opacity)"));
        }

        #endregion 逻辑


        /// <summary>
        /// "淡入" runs PageFadeIn and "缩放" runs PageChangeSize; any other string does nothing.
        /// </summary>
        public void PageAnimationBegin(String anitype, FrameworkElement canvas, double centerX, double centerY)
        {


            switch (anitype)
            {
                case "淡入":
                    PageFadeIn(canvas);
                    break;
                case "缩放":
                    PageChangeSize(canvas, centerX, centerY);
                    break;
            }



        }

        /// <summary>
        /// 页面淡入
        /// </summary>
        /// <param name="canvas"></param>
        private void PageFadeIn(FrameworkElement canvas)
        {
            // From 0.1 to full opacity over 1.5 s; AccelerationRatio 0.5 makes the first 0.75 s
            // speed up, and Stop returns opacity to its base value at the end.
            DoubleAnimation opacityAnimation = new DoubleAnimation
            {
                From = 0.1,
                To = 1,
                Duration = TimeSpan.FromSeconds(1.5),
                FillBehavior = FillBehavior.Stop,
                AccelerationRatio = 0.5
            };

            // Started directly on the element, not through a storyboard.
            canvas.BeginAnimation(UIElement.OpacityProperty, opacityAnimation);
        }
        private void PageChangeSize(FrameworkElement canvas, double centerX, double centerY)
        {


            DoubleAnimationUsingKeyFrames animation1 = new DoubleAnimationUsingKeyFrames();
            EasingDoubleKeyFrame animationOne = new EasingDoubleKeyFrame();
            animationOne.Value = 1;
            // Scale goes 1, then 1.2 at 0.5 s, back to 1 at 1 s, and Stop drops the animated value
            // afterwards.
            animationOne.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
            EasingDoubleKeyFrame animationTwo = new EasingDoubleKeyFrame();
            animationTwo.Value = 1.2;
            animationTwo.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5));
            EasingDoubleKeyFrame animationThree = new EasingDoubleKeyFrame();
            animationThree.Value = 1;
            animationThree.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1));

            animation1.KeyFrames.Add(animationOne);
            animation1.KeyFrames.Add(animationTwo);
            animation1.KeyFrames.Add(animationThree);
            animation1.FillBehavior = FillBehavior.Stop;

            ScaleTransform myScaleTransform1 = new ScaleTransform();
            // The center is half of the passed values, so passing the element's width and height
            // scales about its middle: 800 by 600 gives center (400, 300).
            myScaleTransform1.CenterX = centerX / 2;
            myScaleTransform1.CenterY = centerY / 2;
            // Replaces whatever RenderTransform the element had, including any TransformGroup.
            canvas.RenderTransform = myScaleTransform1;

            // One animation object drives both axes, so the scaling stays uniform.
            canvas.RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation1);
            canvas.RenderTransform.BeginAnimation(ScaleTransform.ScaleYProperty, animation1);
        }
    }
}
