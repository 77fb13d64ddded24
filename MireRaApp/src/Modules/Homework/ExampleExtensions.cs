/*
 * Turns one Example into a standalone HTML analysis page on disk and returns a file URL for it.
 * BuildHtml reads three templates from Resources\OnlineTest\Template under the application base
 * directory. It fills the analysis fragment, nests that into the item fragment, then nests the
 * item into the page, using the private Fill helpers to replace "$...$" placeholders. Each helper
 * puts generated markup in place of its placeholder, or null, which removes it. The page is
 * written to one fixed Analysis.html, so each call overwrites the one before.
 */
namespace MireRa.Modules.Homework
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Text;
    using MireRa.CommonUtils;
    using MireRa.CommonUtils.Logger;
    using MireRa.Models.Homework;

    internal static class ExampleExtensions
    {
        private static readonly string workingDirectory;
        private static readonly string templateDirectory;
        private static readonly string fileName;

        /// <summary>
        /// Resolved once, relative to the application base directory, with backslash separators.
        /// </summary>
        static ExampleExtensions()
        {
            // ..\Resources\OnlineTest\Template\
            workingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resources\OnlineTest\");
            templateDirectory = workingDirectory + @"Template\";

            // ..\Resources\OnlineTest\Analysis.html
            fileName = workingDirectory + "Analysis.html";
        }

        internal static string BuildHtml(this Example example)
        {
            var options = example.Options;
            // An example counts as objective only when it has options; only then are the answer
            // lines filled in.
            var isObjective = options.Count > 0;

            // The template reads sit outside the try, so a missing template throws to the caller,
            // while a failed write returns null.
            var template = File.ReadAllText(templateDirectory + "tested_page_template.txt");
            var itemTemplate = File.ReadAllText(templateDirectory + "tested_item_template.txt");
            var analysisTemplate = File.ReadAllText(templateDirectory + "analysis_template.txt");
            // Built first because the item template holds the $ANALYSIS$ slot; the four cleared
            // placeholders get no content. String.Replace is case-sensitive, so $ANSWER$ here and
            // $Answer$ in the item template are separate slots.
            analysisTemplate = analysisTemplate.CleanupPlaceHolders("$POINT$", "$SPECIAL$", "$EXPLAIN$", "$COMMENT$")
                .Replace("$ANSWER$", isObjective == true ? "【答案】" + example.Answer : null)
                .Replace("$ANALYSIS$", string.IsNullOrEmpty(example.Analysis) == false ? "【分析】" + example.Analysis : null)
                .FillResources(example);
            // Order matters: the writeboard span is matched while it still holds the literal
            // $QUESTION_ID$, so it must go before that placeholder is filled, and the analysis
            // text inserted first also goes through every later replacement. P1 shows an
            // AvgCorrectRate of 0.8523 as 85.2 percent.
            itemTemplate = itemTemplate
                .Replace("$ANALYSIS$", analysisTemplate)
                .Replace("&SigleQuePercent&", example.AvgCorrectRate.ToString("P1"))
                .Replace("<span class=\"writeboard\" onclick=\"writeboard('$QUESTION_ID$')\"><i></i>随写板</span>", null)
                .Replace("$Answer$", isObjective == true ? "正确答案: " + example.Answer : null)
                .Replace("$Order_Numer$", example.Index.ToString())
                .Replace("$QUESTION_ID$", example.ID)
                .Replace("$TITLE$", example.Content)
                .FillQuestionType(example)
                .FillHardLevel(example)
                .FillOptions(example);

            // The body tag is likewise rewritten while it still reads zoom:$RATIO$, before $RATIO$
            // gets the current screen ratio; EDUDomain comes from appSettings.
            template = template.Replace("$ITEMS$", itemTemplate)
                .Replace("<body class=\"body_bg1\" style=\"zoom:$RATIO$\">", "<body style=\"zoom:$RATIO$;\">")
                .Replace("<div class=\"teacher_ana\">", "<div class=\"teacher_ana\" style=\"border:1px solid #E0E0E0; border-radius:8px\">")
                .Replace("$EDUDOMAIN$", ConfigurationManager.AppSettings["EDUDomain"])
                .Replace("$RATIO$", GlobalConstantCU.CurrentScreenRatio.ToString());

            try
            {
                File.WriteAllText(fileName, template);
                // The tick count makes each returned URL different, though the file path stays the
                // same.
                return string.Format("file:///{0}?t={1}", fileName, DateTime.Now.Ticks);
            }
            catch (Exception ex)
            {
                Log.Error("生成 HTML 时发生错误", ex);
                return null;
            }
        }

        /// <summary>
        /// Difficulty 0 to 4 maps to CSS classes level1 to level5, with 0 and 1 sharing one label
        /// and 2 to 4 sharing another; any other value removes the placeholder.
        /// </summary>
        private static string FillHardLevel(this string template, Example example)
        {
            string hardLevel = null;
            switch (example.Difficulty)
            {
                case 0: // 容易
                    hardLevel = "<span class=\"hardLevel level1\">易</span>";
                    break;
                case 1:// 较易
                    hardLevel = "<span class=\"hardLevel level2\">易</span>";
                    break;
                case 2:// 中等
                    hardLevel = "<span class=\"hardLevel level3\">难</span>";
                    break;
                case 3:// 较难
                    hardLevel = "<span class=\"hardLevel level4\">难</span>";
                    break;
                case 4:// 困难
                    hardLevel = "<span class=\"hardLevel level5\">难</span>";
                    break;
            }
            return template = template.Replace("$HARD_LEVEL$", hardLevel);
        }

        /// <summary>
        /// Types 0, 1 and 2 get the single-choice, multiple-choice and true-or-false labels; any
        /// other type leaves the slot empty.
        /// </summary>
        private static string FillQuestionType(this string template, Example example)
        {
            string questionType = null;
            switch (example.Type)
            {
                case 0:// 单选
                    questionType = "单";
                    break;
                case 1: // 多选
                    questionType = "多";
                    break;
                case 2: // 判断
                    questionType = "判";
                    break;
            }
            return template.Replace("$QUESTION_TYPE$", questionType);
        }

        /// <summary>
        /// Each option becomes one list item: the right one gets the extra " result" class, Percent
        /// drives a progress bar with max 1.0 plus a P1 label (0.25 shows as 25.0 percent), and the
        /// link passes the example ID and the option name to the page's detail script.
        /// </summary>
        private static string FillOptions(this string template, Example example)
        {
            var options = example.Options;
            if (options.Count == 0)
            {
                return template.Replace("$OPTION_LIST$", null);
            }

            var items = new StringBuilder();
            foreach (var option in options)
            {
                //选项
                items.AppendFormat("<li class=\"que_opt_item{0}\">{1}. {2}  ", option.IsRight ? " result" : null, option.Name, option.Content);

                //进度条
                items.AppendFormat("<span class=\"progWrap\"><progress class=\"progress\" value=\"{0}\" max=\"1.0\"></progress>"
                    + "<var class=\"var\">  {0:P1}    </var></span>", option.Percent);

                //详情
                items.AppendFormat("<a href=\"javascript:detail('{0}', '{1}');\" class=\"detail\">"
                    + "    详情</a>"
                    + "</li>"
                    , example.ID
                    , option.Name);
            }

            return template.Replace("$OPTION_LIST$", items.ToString());
        }

        /// <summary>
        /// Each attachment, of whatever kind, is listed under the one video caption with its ID,
        /// PreviewUrl and Name; $AUDIOS$ is removed in both cases.
        /// </summary>
        private static string FillResources(this string analysisTemplate, Example example)
        {
            var attachments = example.Attachments;
            if (attachments.Count == 0)
            {
                return analysisTemplate.Replace("$VIDEOS$", null).Replace("$AUDIOS$", null);
            }

            var source = new StringBuilder("<div class=\"pop_analysis_capiton\">"
                + "【视频】"
                + "</div><div class=\"pop_analysis_content\"><ul class=\"resource_list clearfix\">");

            foreach (var attachment in attachments)
            {
                source.AppendFormat("<li id=\"{0}\" data=\"{1}\"><a href=\"javascript:;\" title=\"{2}\"><div class=\"resouce_icon video\">"
                    + "<canvas class=\"resource_progress\" width=\"100\" height=\"100\"></canvas>"
                    + "</div><p>{2}</p></a></li>", attachment.ID, attachment.PreviewUrl, attachment.Name);
            }
            return analysisTemplate.Replace("$VIDEOS$", source.Append("</ul></div>").ToString()).Replace("$AUDIOS$", null);
        }

        private static string CleanupPlaceHolders(this string template, params string[] placeHolders)
        {
            foreach (var placeHolder in placeHolders)
            {
                template = template.Replace(placeHolder, null);
            }

            return template;
        }
    }
}
