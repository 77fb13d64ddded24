// The classroom models the main program names as its own (ClassModel, StudentModel, GroupModel, TeacherModel,
// SubjectModel) are part 017's, in MireRa.ClassManager.Model: every file of the program sees them.
global using MireRa.ClassManager.Model;
