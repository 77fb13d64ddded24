/*
 * Singleton service that turns answer-sheet models into a nested JObject and wraps the online-test
 * HTTP calls for question lists, exam papers, completion analysis, question analysis and
 * answer-sheet details. Each request method builds a JObject holding the caller's session id,
 * platform code and login platform code. It posts that JObject as JSON through
 * EdgeServHttp.HttpPostAgent and unpacks the reply with GetData or GetPageData. Credentials come
 * from two places: the question-list and question-analysis calls read a ClassModel's teacher
 * login, and the other calls read App.User.
 */
using MireRa.CommonUtils;
using MireRa.EdgeServ;
using MireRa.Model;
using MireRa.ClassManager.Model;
using MireRa.Model.OnlineTest;
using MireRa.Modules.OnlineTest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using MireRa.Core;


namespace MireRa.Services
{
    using MireRa.Model.Resource;
    public class OnlineTestManager
    {
        /// <summary>
        /// Returns the one shared instance, which the static readonly field creates when the type
        /// is initialised.
        /// </summary>
        public static OnlineTestManager Instance
        {
            get
            {
                return _Instance;
            }
        }
        //数字转字母
        private static readonly OnlineTestManager _Instance = new OnlineTestManager();
        /// <summary>
        /// Options are numbered from 1, so A is 1 and H is 8. Both conversion methods below read
        /// this table.
        /// </summary>
        static Dictionary<int, string> NumberLetterDictionary = new Dictionary<int, string> { { 1, "A" }, { 2, "B" }, { 3, "C" }, { 4, "D" }, { 5, "E" }, { 6, "F" }, { 7, "G" }, { 8, "H" }};
        static Dictionary<int, string> NumberTrueFalseDictionary = new Dictionary<int, string> { { 1, "对" }, { 2, "错" } };
       
        private string NumberToLetter(int  number)
        {
            // Indexes the table directly, so any number outside 1 to 8 throws
            // KeyNotFoundException.
            return NumberLetterDictionary[number];
        }
        
        //字母转数字
        private int LetterToNumber(string  Letter)
        {
            // Scans the table for the letter. A string that is not one of A to H, lower case
            // included, matches nothing, so FirstOrDefault yields the default pair and the result
            // is 0.
            return NumberLetterDictionary.FirstOrDefault(x => x.Value == Letter).Key;

        }

        /// <summary>
        /// Builds the sheet object with timelimit and istime at the top and a subjectType array
        /// holding one node per AnswerSheetItem, in list order. Each node gets the item's type
        /// name, score and id. It then gets a question count and an option count chosen by type,
        /// and finally answer, compare and mark arrays.
        /// </summary>
        public JObject GetAnswerSheetDataJson(MireRa.Model.OnlineTest.AnswerSheetModel paper,bool istime)
        {
            JObject gatdata = new JObject(new JProperty("timelimit",paper.AnswerTime),new JProperty("istime",istime));//数组大对象
            JObject datanode=null;//数字节点对象
            
            JArray ObjSubjectTypeArray = new JArray();//最外层数组

            foreach (AnswerSheetItem Item in paper.AnswerSheetItemList)
            {

                datanode  = new JObject(
                            new JProperty("radiotopic", Item.TypeName),
                            new JProperty("isselect", true),
                            new JProperty("wrongNum", "0"),
                            new JProperty("fraction",Item.Fraction.ToString()),
                            new JProperty("radioid",Item.TypeId)
                            );
                // Type chooses which per-type count on the paper goes into num and how option is
                // derived. Types 0 and 1 use the item's OptionNum, type 2 is fixed at "2", type 3
                // uses the longest answer and type 4 is fixed at "8". Any other type adds neither
                // num nor option.
                int  Temp = Item.Type;
                switch (Temp)
                {
                    case 0:
                                datanode.Add(new JProperty("num", paper.TypeNum0.ToString()));
                                datanode.Add(new JProperty("option", Item.OptionNum.ToString()));
                                break;
                    case 1:
                                datanode.Add(new JProperty("num", paper.TypeNum1.ToString()));
                                datanode.Add(new JProperty("option", Item.OptionNum.ToString()));
                                break;
                    case 2:
                                datanode.Add(new JProperty("num", paper.TypeNum2.ToString()));
                                datanode.Add(new JProperty("option", "2"));
                                break;
                    case 3:
                                // The option count is the largest number of text entries in any
                                // answer; for example, answers with 1, 3 and 2 entries give "3".
                                // Max throws InvalidOperationException if AnswerList is empty.
                                int max=Item.AnswerList.Max(x=>x.text.Count());
                                string optionnum= max.ToString();
                                datanode.Add(new JProperty("num",paper.TypeNum3.ToString()));
                                datanode.Add(new JProperty("option", optionnum));//etter 选项最多的数量
                                break;
                    case 4:
                                datanode.Add(new JProperty("num", paper.TypeNum4.ToString()));
                                datanode.Add(new JProperty("option", "8"));
                                break;
                }
               
                //选择题，判断题，问答题,填空题
                #region 选择题，判断题，问答题,填空题
                JArray answerNode = new JArray();
                JArray compareNode = new JArray();
                // Nothing is added to this array below, so every node's mark is emitted empty.
                JArray markNode = new JArray();//每个数组节点不同的为“” “text” “pic”
                // Types 0 to 3 share one shape: each answer's letters become option numbers, e.g.
                // ["A","C"] becomes ["1","3"]. A compare entry holding a single empty string is
                // added per answer, so answer and compare have the same length.
                if (Item.Type>=0 && Item.Type<4)
                {
                    foreach (AnswerListItem  AnswerItem in Item.AnswerList)
                    {

                        List<string> LetterList=new List<string>();

                        foreach (string Letter in AnswerItem.text)
	                    {
                            // An unrecognised letter becomes "0" instead of throwing, because
                            // LetterToNumber falls back to the default key.
                            LetterList.Add(LetterToNumber(Letter).ToString());
	                    
                        }

                        JObject ansObj = new JObject(
                                                    new JProperty("text", LetterList)
                                                    );

                        answerNode.Add(ansObj);

                        JObject comObj = new JObject(
                                                    new JProperty("text", new List<string>()
                                                    {
                                                        ""
                                                    })
                                                    );

                        compareNode.Add(comObj);

                    }
                }
                    
                #endregion
                else if (Item.Type == 4)
                {
                    //名词解释
                    //大括号里面有两个数组
                    /*
                     * "answer": [
          {
            "text": [
              {
                "tit": "11"
              },
              {
                "pic": [
                  {
                    "id": 123,
                    "title": "123",
                    "src": "../../data/img/1.jpg"
                  }
                ]
              }
            ]
          }
        ],
        "compare": [
          {
            "text": [
              {
                "tit": "111"
              },
              {
                "pic": []
              }
            ]
          }
        ]
                     */
                    JArray temp=null;//answerobj
                    JArray tempobj = null;//compareobj
                    // For type 4 each answer's text strings become alternating tit and pic
                    // objects, and every pic carries that answer's whole imageList. Two text
                    // strings therefore give a four-entry text array with the image list repeated
                    // twice.
                    foreach (AnswerListItem AnswerItem in Item.AnswerList)
                    {
                         temp = new JArray();//answerobj
                        foreach (string Letter in AnswerItem.text)
	                    {
                            JObject   t=new JObject(new JProperty("tit",Letter));
                            JObject p = new JObject(new JProperty("pic", AnswerItem.imageList));
                            temp.Add(t);
                            temp.Add(p);

                        }
                         JObject ans= new JObject(
                                                    new JProperty("text", temp)
                                                    );

                        answerNode.Add(ans);

                         // compare mirrors the answer layout with the same number of tit/pic
                         // pairs, but with empty titles and empty picture lists.
                         tempobj = new JArray();
                        foreach (string Letter in AnswerItem.text)
                        {
                            JObject t = new JObject(new JProperty("tit", ""));
                            JObject p = new JObject(new JProperty("pic",new List<string>()  {}));
                            tempobj.Add(t);
                            tempobj.Add(p);
                        }
                        JObject comObj = new JObject(
                                                    new JProperty("text", tempobj)
                                                    );

                        compareNode.Add(comObj);

                    }
                }

            // Types outside 0 to 4 reach this point with empty answer and compare arrays.
            datanode.Add("answer",answerNode);

            datanode.Add("compare", compareNode);

            datanode.Add("mark", markNode);
                

                ObjSubjectTypeArray.Add(datanode);


     }




            // subjectType is attached after the loop, so an empty AnswerSheetItemList still yields
            // the key, holding an empty array.
            gatdata.Add("subjectType", ObjSubjectTypeArray);

            return gatdata;
        }

        /// <summary>
        /// 获取我的题目，题目分享标识和题目收藏标识需要有URL支持
        /// </summary>
        /// <param name="model">当前课堂</param>
        /// <param name="dataType">0我的题目，1分享题目，2收藏题目</param>
        /// <param name="difficulty">1较易2一般3较难</param>
        /// <param name="quesType">考试章类型(0单选1多选2判断3填空4问答)</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页面大小</param>
        /// <returns>PagenList</returns>
        public PageListAgent<Exercise> GetmyQuesList(ClassModel model, int dataType, int difficulty, string quesType, int pageIndex, int pageSize)
        {
            // The chapter and all credentials come from the given class's teacher login. quesType
            // is sent as the raw string, while dataType and difficulty are sent as numbers.
            JObject gettool = new JObject(new JProperty("userId", model.TeacherLoginInfo.TeacherId),
                                          new JProperty("chapterId", model.ChapterId),
                                          new JProperty("dataType", dataType),
                                          new JProperty("difficulty", difficulty),
                                          new JProperty("quesType", quesType),
                                          new JProperty("platformCode", model.TeacherLoginInfo.PlatformCode),
                                          new JProperty("loginPlatformCode", model.TeacherLoginInfo.LoginPlantFormCode),
                                          new JProperty("userSessionId", model.TeacherLoginInfo.SessionId));
            JObject pagenode = new JObject(new JProperty("currPage", pageIndex),
                                            new JProperty("pageSize", pageSize));
            // Paging is nested under pageInfo as currPage and pageSize. pageIndex is passed
            // through without a range check.
            gettool.Add("pageInfo", pagenode);

            // Posts with the edge-server flag and both URL arguments, then converts the reply into
            // a paged list of Exercise.
            return EdgeServHttp.HttpPostAgent(AppConfig.IsExistEdgeServ, AppConfig.GetMyQuestionListUrl(), AppConfig.MyQuestionListUrl, gettool.ToString(), 10000, httpContentType:"application/json;charset=utf-8").GetPageData<Exercise>();
        }
        /// <summary>
        /// 获取试卷
        /// </summary>
        /// <param name="chapterId"></param>
        /// <param name="currPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="publishStatus">publishstatus 已下发试卷查询:传0 未下发试卷查询:传1 不传则查全部</param>
        /// <returns></returns>
        public PageListAgent<PushedCheck> GetExamPapersList(string chapterId, int currPage, int pageSize,int publishStatus)
        {
            // Credentials come from the logged-in App.User, not from a class model.
            string usersessionId = App.User.USessionId;
            JObject getpage = new JObject(new JProperty("userId", App.User.UserId),
                                         new JProperty("chapterId", chapterId),
                                         new JProperty("platformCode", App.User.PlatformCode),
                                         new JProperty("loginPlatformCode", App.User.PlatformData.LoginPlantFormCode),
                                         new JProperty("userSessionId", usersessionId));
            JObject pagenode = new JObject(new JProperty("currPage", currPage),
                                             new JProperty("pageSize", pageSize));
            getpage.Add("pageInfo", pagenode);

            // The published filter is sent only for 0 or 1. Any other value, e.g. 2, leaves it
            // out, which the summary describes as querying all papers.
            if (publishStatus==0 || publishStatus == 1)
            {
                getpage.Add(new JProperty("published", publishStatus));
            }

            return EdgeServHttp.HttpPostAgent(AppConfig.IsExistEdgeServ, AppConfig.GetExamPapersListUrl(), AppConfig.ExamPapersList, getpage.ToString(), 10000, httpContentType: "application/json;charset=utf-8").GetPageData<PushedCheck>();
        }



        /// <summary>
        /// 完成情况分析
        /// </summary>
        /// <param name="paperId"></param>
        /// <returns></returns>
        public PushedCheck CompleteStatusAnalysis(string paperId)
        {
            string usersessionId = App.User.USessionId;
            JObject comnode = new JObject(new JProperty("userSessionId", usersessionId),
                                         new JProperty("platformCode", App.User.PlatformCode),
                                         new JProperty("loginPlatformCode", App.User.PlatformData.LoginPlantFormCode),
                                         new JProperty("paperId", paperId));
            // Returns a single PushedCheck through GetData, not a paged list.
            return EdgeServHttp.HttpPostAgent(AppConfig.IsExistEdgeServ, AppConfig.GetAnalyzeViewUrl(), AppConfig.AnalyzeView, comnode.ToString(), 10000, httpContentType: "application/json;charset=utf-8").GetData<PushedCheck>();
        }
        /// <summary>
        /// 题目解析
        /// </summary>
        /// <param name="questionId"></param>
        /// <returns></returns>
        public Analysis GetQuesAnaly(string questionId)
        {
           
            // Reads the current class statically, so a current class with a teacher login must be
            // set before this call.
            ClassModel model = ClassModel.CurrentClass;
            JObject comnode = new JObject(
                                         new JProperty("userSessionId", model.TeacherLoginInfo.SessionId),
                                         new JProperty("platformCode", model.TeacherLoginInfo.PlatformCode),
                                         new JProperty("loginPlatformCode", model.TeacherLoginInfo.LoginPlantFormCode),
                                         new JProperty("questionId", questionId));
            return EdgeServHttp.HttpPostAgent(AppConfig.IsExistEdgeServ, AppConfig.GetQuesAnalyUrl(), AppConfig.GetQuesAnaly, comnode.ToString(), 10000, httpContentType: "application/json;charset=utf-8")
                .GetData<Analysis>();
        }
        /// <summary>
        /// 获取答题卡详情(旧)
        /// </summary>
        /// <param name="paperId"></param>
        /// <returns></returns>
        public  AnswerSheetModel GetAnswerSheetDetail(string paperId)
        {
            string usersessionId = App.User.USessionId;
            JObject comnode = new JObject(new JProperty("userSessionId", usersessionId),
                                         new JProperty("platformCode", App.User.PlatformCode),
                                         new JProperty("loginPlatformCode", App.User.PlatformData.LoginPlantFormCode),
                                         new JProperty("paperId", paperId));
            // Unlike the other calls, this one passes AppConfig.ViewAnswerSheet for both URL
            // arguments.
            return EdgeServHttp.HttpPostAgent(AppConfig.IsExistEdgeServ, AppConfig.ViewAnswerSheet, AppConfig.ViewAnswerSheet, comnode.ToString(), 10000, httpContentType: "application/json;charset=utf-8").GetData<AnswerSheetModel>();
        }


    }
}
