// The classroom models the main program names as its own (ClassModel, StudentModel, GroupModel, TeacherModel,
// SubjectModel) live in MireRa.ClassManager.Model: every file of the program sees them.
global using MireRa.ClassManager.Model;
