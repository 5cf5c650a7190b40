namespace StatisticsGraphicsInfrastructure
{
	using StatisticsGraphicsBusiness;
	using System;
	using System.Runtime.InteropServices;

	public class StatsAccess : IDataAccess, IDisposable
	{
		private unsafe StatisticManager* m_statMan;
		private unsafe sbyte* m_tagUnmanaged;

		private unsafe void ud()
		{
			StatisticManager* statMan = m_statMan;
			// Skips releasing the engine when it was never set or was already freed.
			if (statMan != null)
			{
				Module1.nw(statMan, 1u);
			}
			Module1.delete((void*)m_tagUnmanaged);
			// Clearing both fields keeps a second call from freeing the same engine or buffer
			// twice.
			m_statMan = null;
			m_tagUnmanaged = null;
		}

		protected virtual void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				this.ud();
			}
		}
		public void Dispose()
		{
			// Call the virtual method.
			Dispose(true);
			
			// Take this object off of the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);				
		}
	}
}
