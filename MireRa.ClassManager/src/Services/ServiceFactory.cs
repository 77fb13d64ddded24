/*
 * Hands out one shared ServiceFactory and, through it, one teacher agent and one user agent, each
 * built on first request and reused afterwards.
 */
using MireRa.ClassManager.Services;

namespace MireRa.ClassManager.Services
{
    public class ServiceFactory
    {
        /// <summary>
        /// Set by the first GetInstance call; later calls return this same object.
        /// </summary>
        private static ServiceFactory instance;

        private ITeacherServiceAgent teacherService;
        private IUserServiceAgent userService;

        public static ServiceFactory GetInstance()
        {
            if (instance == null)
            {
                instance = new ServiceFactory();
            }

            return instance;
        }

        public ITeacherServiceAgent TeacherService
        {
            get
            {
                // Built on first read, so every later read returns the same agent.
                if (teacherService == null)
                {
                    teacherService = new TeacherServiceAgent();
                }

                return teacherService;
            }
        }

        public IUserServiceAgent UserService
        {
            get
            {
                // Built on first read, like TeacherService.
                if (userService == null)
                {
                    userService = new UserServiceAgent();
                }

                return userService;
            }
        }
    }
}
