/*
 * Contracts for a disposable timer that a factory builds, that is identified by a distributed key,
 * and that is started explicitly.
 */
using System;

namespace Norlelia.Common
{
	internal interface IDistributedTimerFactory
	{
		IDistributedTimer Create(string distributedKey, TimeSpan interval, TimeSpan tolerance,
			global::Common.Logging.ILog logger, Action callback);
	}

	internal interface IDistributedTimer : IDisposable
	{
		void Start();
	}
}
