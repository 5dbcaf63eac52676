/*
 * Actor contract: update and late-update phases taking a thread index, suspend and resume, a
 * validity check, and disposal through IDisposable.
 */
using System;


namespace Ixrelin
{
    namespace App
    {
		public interface IBaseActor : IDisposable
		{
			void Update	      ( int threadIndex );	//!< 更新
			void UpdateEnd    ( int threadIndex );	//!< 更新
			void LateUpdate	  ( int threadIndex );	//!< 更新後
			void LateUpdateEnd( int threadIndex );	//!< 更新後
			void Suspend();
			void Resume();
			bool IsValidActor();	// 活性化してるか
		}
    }
}
