// Stand-in for the vendor's configuration activity log library (assembly ConfigurationActivityLog): the scope that
// makes one log record the parent of the records written inside it.
namespace Sellezo.ConfigurationActivityLog.Abstractions.Context
{
	using System;
	using System.Threading;

	/// <summary>
	/// While an instance is alive, <see cref="CurrentParentId"/> returns its record id on the same logical flow;
	/// disposing it restores the previous parent.
	/// </summary>
	public sealed class ConfigurationActivityContext : IDisposable
	{
		private static readonly AsyncLocal<Guid?> _currentParentId = new AsyncLocal<Guid?>();
		private readonly Guid? _previousParentId;
		private bool _disposed;

		public ConfigurationActivityContext(Guid parentId) {
			_previousParentId = _currentParentId.Value;
			_currentParentId.Value = parentId;
		}

		/// <summary>
		/// Id of the record of the innermost open context, or null outside any context.
		/// </summary>
		public static Guid? CurrentParentId => _currentParentId.Value;

		public void Dispose() {
			if (_disposed) {
				return;
			}
			_disposed = true;
			_currentParentId.Value = _previousParentId;
		}
	}
}
