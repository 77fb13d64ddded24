/*
 * Checks the classroom data contracts. Teacher commands must survive both protobuf-net and
 * Newtonsoft.Json. The heartbeat ClassBasicInfoCommandData sends its seat map over protobuf and
 * its join list over JSON. The seat rules of ClassInteractiveInfo and StudentJoinClassInfoList are
 * also checked. ProtoRoundTrip does the binary round trip, and Class builds a one-group class for
 * the seat tests.
 */
using System.Collections.Generic;
using System.IO;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Data.Heartbeat;
using Newtonsoft.Json;
using ProtoBuf;
using Xunit;

namespace MireRa.Tests
{
    public class CommunicationDataTests
    {
        /// <summary>
        /// Writes value with protobuf-net into memory and reads a new instance back, so only
        /// members that protobuf carries survive.
        /// </summary>
        private static T ProtoRoundTrip<T>(T value)
        {
            using (var ms = new MemoryStream())
            {
                Serializer.Serialize(ms, value);
                // Rewinds before reading; deserializing from the end position would find no data.
                ms.Position = 0;
                return Serializer.Deserialize<T>(ms);
            }
        }

        /// <summary>
        /// Builds a class with a single group "g1" holding one student per id, each named "n" plus
        /// the id; Class("s1", "s2") gives students s1 named "ns1" and s2 named "ns2".
        /// </summary>
        private static ClassInteractiveInfo Class(params string[] studentIds)
        {
            var students = new List<StudentInteractiveInfo>();
            foreach (var id in studentIds)
            {
                students.Add(new StudentInteractiveInfo { StudentId = id, StudentName = "n" + id });
            }
            // ClassInteractiveInfo is filled by a collection initializer, so it is itself a
            // collection of groups.
            return new ClassInteractiveInfo { new GroupInteractiveInfo { GroupId = "g1", GroupName = "G", Students = students } };
        }

        [Fact]
        public void TeacherCommand_RoundTripsThroughProtobufAndJson()
        {
            // The inner LockScreenCommand has its own sequence number 7, apart from the outer 42,
            // and the Partion type limits it to the listed student s1.
            var cmd = new TeacherCommandData
            {
                CommandSequentialNumber = 42,
                InteractiveId = "class-1",
                LockScreenCommand = new LockScreenCommand
                {
                    CommandSequentialNumber = 7,
                    CommandTargetType = CommandTargetType.Partion,
                    CommandTargetList = new List<string> { "s1" },
                    SwitchStatus = InteractiveSwitch.On,
                    LockScreenType = LockScreenType.BlackScreen
                }
            };

            // The same asserts run on both round trips, so either format losing a field fails the
            // test.
            foreach (var back in new[] { ProtoRoundTrip(cmd), JsonConvert.DeserializeObject<TeacherCommandData>(JsonConvert.SerializeObject(cmd)) })
            {
                Assert.Equal(42, back.CommandSequentialNumber);
                Assert.Equal("class-1", back.InteractiveId);
                Assert.Equal(LockScreenType.BlackScreen, back.LockScreenCommand.LockScreenType);
                Assert.Equal(InteractiveSwitch.On, back.LockScreenCommand.SwitchStatus);
                // Targeting survives the trip: s1 is in the target list and must respond, while s2
                // is not listed.
                Assert.True(back.LockScreenCommand.IsNeedToResponseCommand("s1"));
                Assert.False(back.LockScreenCommand.IsNeedToResponseCommand("s2"));
                // A command that was never set stays null after the round trip.
                Assert.Null(back.MessageCommand);
            }
            // The JSON property names are camel-case, as the serialized text contains
            // "lockScreenCommand".
            Assert.Contains("\"lockScreenCommand\"", JsonConvert.SerializeObject(cmd));
        }

        [Fact]
        public void Heartbeat_ProtobufCarriesSeatsButNotStudentList_JsonTheOpposite()
        {
            // Only s1 is bound, to t1, so the associated terminal count asserted after the round
            // trip is 1.
            var classInfo = Class("s1", "s2");
            classInfo.SetTerminalAssociate("s1", "t1");
            var heartbeat = new ClassBasicInfoCommandData
            {
                InteractiveId = "class-1",
                ComandGroupPort = 5000,
                IsAuthorized = true,
                MaxClientCount = 30,
                TeacherLoginType = LoginType.Account,
                StudentList = new StudentJoinClassInfoList { new StudentJoinClassInfo { StudentId = "s1", AssociatedTerminalId = "t1" } },
                ClassInteractiveInfo = classInfo
            };

            // Protobuf keeps the scalar fields and the seat map but drops StudentList, which comes
            // back null.
            var proto = ProtoRoundTrip(heartbeat);
            Assert.Equal("class-1", proto.InteractiveId);
            Assert.Equal((ushort)5000, proto.ComandGroupPort);
            Assert.True(proto.IsAuthorized);
            Assert.Equal(30u, proto.MaxClientCount);
            Assert.Null(proto.StudentList);
            Assert.Equal("t1", proto.ClassInteractiveInfo.GetTerminalIdByStudentId("s1"));
            Assert.Equal(1, proto.ClassInteractiveInfo.AssociatedTerminalCount);

            // JSON is the reverse: ClassInteractiveInfo is absent from the text and comes back
            // null, while StudentList keeps the t1 binding.
            string json = JsonConvert.SerializeObject(heartbeat);
            Assert.DoesNotContain("ClassInteractiveInfo", json);
            var back = JsonConvert.DeserializeObject<ClassBasicInfoCommandData>(json);
            Assert.True(back.IsAuthorized);
            Assert.Equal(30u, back.MaxClientCount);
            Assert.Equal("t1", back.StudentList.GetTerminalIdByStudentId("s1"));
            Assert.Null(back.ClassInteractiveInfo);
        }

        [Fact]
        public void Seats_OneTerminalPerStudent_ReleaseAndReuseFreeTheQuota()
        {
            // Three students, two of them bound, gives two seats in use.
            var info = Class("s1", "s2", "s3");
            info.SetTerminalAssociate("s1", "t1");
            info.SetTerminalAssociate("s2", "t2");
            Assert.Equal(2, info.CountOfStudentQuotaInUse);

            // The same terminal taken by another student leaves the first student unbound.
            info.SetTerminalAssociate("s3", "t1");
            // After t1 moves to s3, s1 is unbound, while the count stays 2 (s2 and s3).
            Assert.False(info.StudentIsAssociatedTerminal("s1"));
            Assert.Equal("t1", info.GetTerminalIdByStudentId("s3"));
            Assert.Equal(2, info.AssociatedTerminalCount);

            // Unknown students and blank terminals change nothing.
            info.SetTerminalAssociate("nobody", "t9");
            info.SetTerminalAssociate("s1", " ");
            Assert.Equal(2, info.AssociatedTerminalCount);

            // Releasing s2 unbinds it and sets its seat back to Available.
            info.ReleaseStudentQuota("s2");
            Assert.False(info.StudentIsAssociatedTerminal("s2"));
            Assert.Equal(StudentQuotaStatusType.Available, info.GetAllStudents().Find(s => s.StudentId == "s2").StudentQuotaStatusType);

            // Reuse marks s3 as Reuse; with s1 and s2 already unbound, no seat counts as in use
            // afterwards.
            info.Reuse("s3");
            var s3 = info.GetAllStudents().Find(s => s.StudentId == "s3");
            Assert.Equal(StudentQuotaStatusType.Reuse, s3.StudentQuotaStatusType);
            Assert.Equal(0, info.CountOfStudentQuotaInUse);

            // Associating again makes the seat available once more.
            info.SetTerminalAssociate("s3", "t3");
            // s3 is the object fetched before, so this assert sees the change made through
            // SetTerminalAssociate.
            Assert.Equal(StudentQuotaStatusType.Available, s3.StudentQuotaStatusType);

            // ReuseAllStudents unbinds every student and marks each as Reuse, but keeps them in
            // the class.
            info.ReuseAllStudents();
            Assert.Equal(0, info.AssociatedTerminalCount);
            Assert.True(info.GetAllStudents().TrueForAll(s => s.StudentQuotaStatusType == StudentQuotaStatusType.Reuse));
            Assert.True(info.IsStudentExist("s1"));
        }

        [Fact]
        public void JoinList_SeatRules_MatchTheClassInfo()
        {
            // The join list follows the same one-terminal-per-student rule as the class info.
            var list = new StudentJoinClassInfoList
            {
                new StudentJoinClassInfo { StudentId = "s1" },
                new StudentJoinClassInfo { StudentId = "s2" }
            };
            list.SetTerminalAssociate("s1", "t1");
            // s2 takes t1 from s1, leaving one binding; CountOfStudentQuotaInUse is unsigned here,
            // hence 1u.
            list.SetTerminalAssociate("s2", "t1");
            Assert.False(list.StudentIsAssociatedTerminal("s1"));
            Assert.Equal(1, list.AssociatedTerminalCount);
            Assert.Equal(1u, list.CountOfStudentQuotaInUse);

            list.ReleaseStudentQuota("s2");
            Assert.Equal(0, list.AssociatedTerminalCount);
            // An unknown student gives an empty string rather than null.
            Assert.Equal(string.Empty, list.GetTerminalIdByStudentId("unknown"));
        }
    }
}
