/*
 * Holds the raft journey state and two event payloads; the module only creates an empty
 * RaftTravelPositions, and nothing shown sets its fields.
 */
using MessagePack;

namespace ConcreteSharedLogic.Modules
{
	/// <summary>
	/// The MessagePack Key numbers fix each field's place in serialized data, so they must stay
	/// stable.
	/// </summary>
	[MessagePackObject]
	public class RaftTravelPositions
	{
		[Key(0)]
		public string From;

		[Key(1)]
		public string To;
		
		[Key(2)]
		public long StartTime;
		
		[Key(3)]
		public bool IsFastTravel;
	}
	
	public struct RaftTravelStateChangedEvent
	{
		public RaftTravelStateChangedEvent(bool isTravel)
		{
			IsTravel = isTravel;
		}

		public bool IsTravel
		{
			get;
			private set;
		}
	}
	
	
	public struct IslandReachedEvent
	{
		public IslandReachedEvent(string island)
		{
			IslandName = island;
		}

		public string IslandName
		{
			get;
			private set;
		}
	}

	/// <summary>The raft's journey; its state is where the raft travels from and to.</summary>
	public class RaftTravelModule : SharedLogic.Core.ModuleBase<RaftTravelPositions>
	{
		public RaftTravelModule(SharedLogic.Core.SharedLogicCore sharedLogic) : base(sharedLogic)
		{
		}

		protected override void MakeDefaultStateProtected()
		{
			State = new RaftTravelPositions();
		}
	}
}
