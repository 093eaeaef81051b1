// Stand-in for Firebase's FirebaseApp (SDK not in the repository): the dependency check is a task
// that has already completed with Available (its continuations run on the thread pool, as the
// real SDK's may).
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus { Available }

	public sealed class FirebaseApp
	{
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			return Task.FromResult(DependencyStatus.Available);
		}
	}
}
