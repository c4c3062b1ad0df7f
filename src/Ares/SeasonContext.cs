using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace LansaLix.Ares
{
	public class SeasonContext :
		IVerifyHash,
		ICopyTo<SeasonContext>,
		SeasonContext.IReadonly
	{

		public interface IReadonly
		{
			EntityHandle GetOwnerEntityHandle();
			int GetVerifyHash(VerifyHash hash);
			string GetCurrentSeasonGuid();
			string GetCurrentSeasonSliceGuid();
			IReadOnlyList<string> GetPremiumPassesOwnedGuids();
			bool PendingRewardExistsWithTransactionGuid(string transactionGuid);
			void GetClaimedSeasonRewards(List<ClaimedSeasonReward.IReadonly> results);
			bool HasSeasonRewardBeenClaimed(string seasonRewardDataGuid);
			int GetCheatSeasonTimeShiftHours();
			string GetSelectedRewardsSeasonGuid();
			int GetSeasonProgressLevel(string seasonDataGuid);
			IReadOnlyList<SeasonLevelHistoryEntry> GetSeasonLevelHistory();
		}
		#if LANSALIX_FLAT_BUFFERS
		public struct FbSeasonContext : FlatBuffers.IFlatbufferObject
		{
			private FlatBuffers.Table __p;
			public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
			public static void ValidateVersion() { FlatBuffers.FlatBufferConstants.FLATBUFFERS_1_12_0(); }
			public static FbSeasonContext GetRootAsFbSeasonContext(FlatBuffers.ByteBuffer _bb) { return GetRootAsFbSeasonContext(_bb, new FbSeasonContext()); }
			public static FbSeasonContext GetRootAsFbSeasonContext(FlatBuffers.ByteBuffer _bb, FbSeasonContext obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
			public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }
			public FbSeasonContext __assign(int _i, FlatBuffers.ByteBuffer _bb) { __init(_i, _bb); return this; }

			public EntityHandle.FbEntityHandle? OwnerEntHandle { get { int o = __p.__offset(4); return o != 0 ? (EntityHandle.FbEntityHandle?)(new EntityHandle.FbEntityHandle()).__assign(o + __p.bb_pos, __p.bb) : null; } }
			public string CurrentSeasonGuid { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
			public ArraySegment<byte>? GetCurrentSeasonGuidBytes() { return __p.__vector_as_arraysegment(6); }
			public byte[] GetCurrentSeasonGuidArray() { return __p.__vector_as_array<byte>(6); }
			public string CurrentSeasonSliceGuid { get { int o = __p.__offset(8); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
			public ArraySegment<byte>? GetCurrentSeasonSliceGuidBytes() { return __p.__vector_as_arraysegment(8); }
			public byte[] GetCurrentSeasonSliceGuidArray() { return __p.__vector_as_array<byte>(8); }
			public PendingSeasonReward.FbPendingSeasonReward? PendingSeasonRewards(int j) { int o = __p.__offset(10); return o != 0 ? (PendingSeasonReward.FbPendingSeasonReward?)(new PendingSeasonReward.FbPendingSeasonReward()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
			public int PendingSeasonRewardsLength { get { int o = __p.__offset(10); return o != 0 ? __p.__vector_len(o) : 0; } }
			public ClaimedSeasonReward.FbClaimedSeasonReward? ClaimedSeasonRewards(int j) { int o = __p.__offset(12); return o != 0 ? (ClaimedSeasonReward.FbClaimedSeasonReward?)(new ClaimedSeasonReward.FbClaimedSeasonReward()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
			public int ClaimedSeasonRewardsLength { get { int o = __p.__offset(12); return o != 0 ? __p.__vector_len(o) : 0; } }
			public string PremiumPassesOwnedGuids(int j) { int o = __p.__offset(14); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
			public int PremiumPassesOwnedGuidsLength { get { int o = __p.__offset(14); return o != 0 ? __p.__vector_len(o) : 0; } }
			public int CheatSeasonTimeShiftHours { get { int o = __p.__offset(16); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
			public string SelectedRewardsSeasonGuid { get { int o = __p.__offset(18); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
			public ArraySegment<byte>? GetSelectedRewardsSeasonGuidBytes() { return __p.__vector_as_arraysegment(18); }
			public byte[] GetSelectedRewardsSeasonGuidArray() { return __p.__vector_as_array<byte>(18); }
			public SeasonProgress.FbSeasonProgress? AllRewardSeasonsProgress(int j) { int o = __p.__offset(20); return o != 0 ? (SeasonProgress.FbSeasonProgress?)(new SeasonProgress.FbSeasonProgress()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
			public int AllRewardSeasonsProgressLength { get { int o = __p.__offset(20); return o != 0 ? __p.__vector_len(o) : 0; } }
			public int ItemUnlockProgressLevel { get { int o = __p.__offset(22); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
			public SeasonLevelHistoryEntry.FbSeasonLevelHistoryEntry? SeasonLevelHistory(int j) { int o = __p.__offset(24); return o != 0 ? (SeasonLevelHistoryEntry.FbSeasonLevelHistoryEntry?)(new SeasonLevelHistoryEntry.FbSeasonLevelHistoryEntry()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
			public int SeasonLevelHistoryLength { get { int o = __p.__offset(24); return o != 0 ? __p.__vector_len(o) : 0; } }

			public static FlatBuffers.Offset<FbSeasonContext> CreateFbSeasonContext(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context,
				EntityHandle ownerEntHandle = default,
				FlatBuffers.StringOffset currentSeasonGuidOffset = default,
				FlatBuffers.StringOffset currentSeasonSliceGuidOffset = default,
				FlatBuffers.VectorOffset pendingSeasonRewardsOffset = default,
				FlatBuffers.VectorOffset claimedSeasonRewardsOffset = default,
				FlatBuffers.VectorOffset premiumPassesOwnedGuidsOffset = default,
				int cheatSeasonTimeShiftHours = 0,
				FlatBuffers.StringOffset selectedRewardsSeasonGuidOffset = default,
				FlatBuffers.VectorOffset allRewardSeasonsProgressOffset = default,
				int itemUnlockProgressLevel = 0,
				FlatBuffers.VectorOffset seasonLevelHistoryOffset = default) {
				builder.StartTable(11);
				SeasonContext.FbSeasonContext.AddSeasonLevelHistory(builder, seasonLevelHistoryOffset);
				SeasonContext.FbSeasonContext.AddItemUnlockProgressLevel(builder, itemUnlockProgressLevel);
				SeasonContext.FbSeasonContext.AddAllRewardSeasonsProgress(builder, allRewardSeasonsProgressOffset);
				SeasonContext.FbSeasonContext.AddSelectedRewardsSeasonGuid(builder, selectedRewardsSeasonGuidOffset);
				SeasonContext.FbSeasonContext.AddCheatSeasonTimeShiftHours(builder, cheatSeasonTimeShiftHours);
				SeasonContext.FbSeasonContext.AddPremiumPassesOwnedGuids(builder, premiumPassesOwnedGuidsOffset);
				SeasonContext.FbSeasonContext.AddClaimedSeasonRewards(builder, claimedSeasonRewardsOffset);
				SeasonContext.FbSeasonContext.AddPendingSeasonRewards(builder, pendingSeasonRewardsOffset);
				SeasonContext.FbSeasonContext.AddCurrentSeasonSliceGuid(builder, currentSeasonSliceGuidOffset);
				SeasonContext.FbSeasonContext.AddCurrentSeasonGuid(builder, currentSeasonGuidOffset);
				SeasonContext.FbSeasonContext.AddOwnerEntHandle(builder, EntityHandle.FbEntityHandle.Pack(builder, ownerEntHandle, context));
				return SeasonContext.FbSeasonContext.EndFbSeasonContext(builder);
			}

			public static void StartFbSeasonContext(FlatBuffers.FlatBufferBuilder builder) { builder.StartTable(11); }
			public static void AddOwnerEntHandle(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.Offset<EntityHandle.FbEntityHandle> ownerEntHandleOffset) { builder.AddStruct(0, ownerEntHandleOffset.Value, 0); }
			public static void AddCurrentSeasonGuid(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset currentSeasonGuidOffset) { builder.AddOffset(1, currentSeasonGuidOffset.Value, 0); }
			public static void AddCurrentSeasonSliceGuid(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset currentSeasonSliceGuidOffset) { builder.AddOffset(2, currentSeasonSliceGuidOffset.Value, 0); }
			public static void AddPendingSeasonRewards(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset pendingSeasonRewardsOffset) { builder.AddOffset(3, pendingSeasonRewardsOffset.Value, 0); }
			public static FlatBuffers.VectorOffset CreatePendingSeasonRewardsVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<PendingSeasonReward.FbPendingSeasonReward>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
			public static FlatBuffers.VectorOffset CreatePendingSeasonRewardsVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<PendingSeasonReward.FbPendingSeasonReward>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
			public static void StartPendingSeasonRewardsVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
			public static void AddClaimedSeasonRewards(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset claimedSeasonRewardsOffset) { builder.AddOffset(4, claimedSeasonRewardsOffset.Value, 0); }
			public static FlatBuffers.VectorOffset CreateClaimedSeasonRewardsVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<ClaimedSeasonReward.FbClaimedSeasonReward>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
			public static FlatBuffers.VectorOffset CreateClaimedSeasonRewardsVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<ClaimedSeasonReward.FbClaimedSeasonReward>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
			public static void StartClaimedSeasonRewardsVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
			public static void AddPremiumPassesOwnedGuids(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset premiumPassesOwnedGuidsOffset) { builder.AddOffset(5, premiumPassesOwnedGuidsOffset.Value, 0); }
			public static FlatBuffers.VectorOffset CreatePremiumPassesOwnedGuidsVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
			public static FlatBuffers.VectorOffset CreatePremiumPassesOwnedGuidsVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.StringOffset[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
			public static void StartPremiumPassesOwnedGuidsVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
			public static void AddCheatSeasonTimeShiftHours(FlatBuffers.FlatBufferBuilder builder, int cheatSeasonTimeShiftHours) { builder.AddInt(6, cheatSeasonTimeShiftHours, 0); }
			public static void AddSelectedRewardsSeasonGuid(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset selectedRewardsSeasonGuidOffset) { builder.AddOffset(7, selectedRewardsSeasonGuidOffset.Value, 0); }
			public static void AddAllRewardSeasonsProgress(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset allRewardSeasonsProgressOffset) { builder.AddOffset(8, allRewardSeasonsProgressOffset.Value, 0); }
			public static FlatBuffers.VectorOffset CreateAllRewardSeasonsProgressVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<SeasonProgress.FbSeasonProgress>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
			public static FlatBuffers.VectorOffset CreateAllRewardSeasonsProgressVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<SeasonProgress.FbSeasonProgress>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
			public static void StartAllRewardSeasonsProgressVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
			public static void AddItemUnlockProgressLevel(FlatBuffers.FlatBufferBuilder builder, int itemUnlockProgressLevel) { builder.AddInt(9, itemUnlockProgressLevel, 0); }
			public static void AddSeasonLevelHistory(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.VectorOffset seasonLevelHistoryOffset) { builder.AddOffset(10, seasonLevelHistoryOffset.Value, 0); }
			public static FlatBuffers.VectorOffset CreateSeasonLevelHistoryVector(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<SeasonLevelHistoryEntry.FbSeasonLevelHistoryEntry>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
			public static FlatBuffers.VectorOffset CreateSeasonLevelHistoryVectorBlock(FlatBuffers.FlatBufferBuilder builder, IFlatBufferContext context, FlatBuffers.Offset<SeasonLevelHistoryEntry.FbSeasonLevelHistoryEntry>[] data) { builder.StartVector(4, data.Length, 4); builder.Add(data); return builder.EndVector(); }
			public static void StartSeasonLevelHistoryVector(FlatBuffers.FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
			public static FlatBuffers.Offset<FbSeasonContext> EndFbSeasonContext(FlatBuffers.FlatBufferBuilder builder) {
				int o = builder.EndTable();
				return new FlatBuffers.Offset<FbSeasonContext>(o);
			}
			public SeasonContext UnPack() {
				var _o = new SeasonContext();
				return this.UnPackTo(_o);
			}
			public SeasonContext UnPackTo(SeasonContext _o) {
				var _o_ = _o;
				_o_.ownerEntHandle = this.OwnerEntHandle.HasValue ? this.OwnerEntHandle.Value.UnPack() : new EntityHandle();
				_o.currentSeasonGuid = this.CurrentSeasonGuid;
				_o.currentSeasonSliceGuid = this.CurrentSeasonSliceGuid;
				_o.pendingSeasonRewards = new List<PendingSeasonReward>();
				for (var _j = 0; _j < this.PendingSeasonRewardsLength; ++_j) {_o.pendingSeasonRewards.Add(this.PendingSeasonRewards(_j).HasValue ? this.PendingSeasonRewards(_j).Value.UnPack() : null);}
				_o.claimedSeasonRewards = new List<ClaimedSeasonReward>();
				for (var _j = 0; _j < this.ClaimedSeasonRewardsLength; ++_j) {_o.claimedSeasonRewards.Add(this.ClaimedSeasonRewards(_j).HasValue ? this.ClaimedSeasonRewards(_j).Value.UnPack() : null);}
				_o.premiumPassesOwnedGuids = new List<string>();
				for (var _j = 0; _j < this.PremiumPassesOwnedGuidsLength; ++_j) {_o.premiumPassesOwnedGuids.Add(this.PremiumPassesOwnedGuids(_j));}
				_o.cheatSeasonTimeShiftHours = this.CheatSeasonTimeShiftHours;
				_o.selectedRewardsSeasonGuid = this.SelectedRewardsSeasonGuid;
				_o.allRewardSeasonsProgress = new List<SeasonProgress>();
				for (var _j = 0; _j < this.AllRewardSeasonsProgressLength; ++_j) {_o.allRewardSeasonsProgress.Add(this.AllRewardSeasonsProgress(_j).HasValue ? this.AllRewardSeasonsProgress(_j).Value.UnPack() : null);}
				_o.itemUnlockProgressLevel = this.ItemUnlockProgressLevel;
				_o.seasonLevelHistory = new List<SeasonLevelHistoryEntry>();
				for (var _j = 0; _j < this.SeasonLevelHistoryLength; ++_j) {_o.seasonLevelHistory.Add(this.SeasonLevelHistory(_j).HasValue ? this.SeasonLevelHistory(_j).Value.UnPack() : null);}
				return _o;
			}
			public static FlatBuffers.Offset<FbSeasonContext> Pack(FlatBuffers.FlatBufferBuilder builder, SeasonContext _o, IFlatBufferContext context) {
				if (_o == null) return default(FlatBuffers.Offset<FbSeasonContext>);
				var _currentSeasonGuid = _o.currentSeasonGuid == null ? default : builder.CreateString(_o.currentSeasonGuid);
				var _currentSeasonSliceGuid = _o.currentSeasonSliceGuid == null ? default : builder.CreateString(_o.currentSeasonSliceGuid);
				var _pendingSeasonRewards = default(FlatBuffers.VectorOffset);
				if (_o.pendingSeasonRewards != null) {
					var __pendingSeasonRewards = new FlatBuffers.Offset<PendingSeasonReward.FbPendingSeasonReward>[_o.pendingSeasonRewards.Count];
					for (var _j = 0; _j < __pendingSeasonRewards.Length; ++_j) __pendingSeasonRewards[_j] = PendingSeasonReward.FbPendingSeasonReward.Pack(builder, _o.pendingSeasonRewards[_j], context);
					_pendingSeasonRewards = SeasonContext.FbSeasonContext.CreatePendingSeasonRewardsVector(builder, context, __pendingSeasonRewards);
				}
				var _claimedSeasonRewards = default(FlatBuffers.VectorOffset);
				if (_o.claimedSeasonRewards != null) {
					var __claimedSeasonRewards = new FlatBuffers.Offset<ClaimedSeasonReward.FbClaimedSeasonReward>[_o.claimedSeasonRewards.Count];
					for (var _j = 0; _j < __claimedSeasonRewards.Length; ++_j) __claimedSeasonRewards[_j] = ClaimedSeasonReward.FbClaimedSeasonReward.Pack(builder, _o.claimedSeasonRewards[_j], context);
					_claimedSeasonRewards = SeasonContext.FbSeasonContext.CreateClaimedSeasonRewardsVector(builder, context, __claimedSeasonRewards);
				}
				var _premiumPassesOwnedGuids = default(FlatBuffers.VectorOffset);
				if (_o.premiumPassesOwnedGuids != null) {
					var __premiumPassesOwnedGuids = new FlatBuffers.StringOffset[_o.premiumPassesOwnedGuids.Count];
					for (var _j = 0; _j < __premiumPassesOwnedGuids.Length; ++_j) __premiumPassesOwnedGuids[_j] = builder.CreateString(_o.premiumPassesOwnedGuids[_j]);
					_premiumPassesOwnedGuids = SeasonContext.FbSeasonContext.CreatePremiumPassesOwnedGuidsVector(builder, context, __premiumPassesOwnedGuids);
				}
				var _selectedRewardsSeasonGuid = _o.selectedRewardsSeasonGuid == null ? default : builder.CreateString(_o.selectedRewardsSeasonGuid);
				var _allRewardSeasonsProgress = default(FlatBuffers.VectorOffset);
				if (_o.allRewardSeasonsProgress != null) {
					var __allRewardSeasonsProgress = new FlatBuffers.Offset<SeasonProgress.FbSeasonProgress>[_o.allRewardSeasonsProgress.Count];
					for (var _j = 0; _j < __allRewardSeasonsProgress.Length; ++_j) __allRewardSeasonsProgress[_j] = SeasonProgress.FbSeasonProgress.Pack(builder, _o.allRewardSeasonsProgress[_j], context);
					_allRewardSeasonsProgress = SeasonContext.FbSeasonContext.CreateAllRewardSeasonsProgressVector(builder, context, __allRewardSeasonsProgress);
				}
				var _seasonLevelHistory = default(FlatBuffers.VectorOffset);
				if (_o.seasonLevelHistory != null) {
					var __seasonLevelHistory = new FlatBuffers.Offset<SeasonLevelHistoryEntry.FbSeasonLevelHistoryEntry>[_o.seasonLevelHistory.Count];
					for (var _j = 0; _j < __seasonLevelHistory.Length; ++_j) __seasonLevelHistory[_j] = SeasonLevelHistoryEntry.FbSeasonLevelHistoryEntry.Pack(builder, _o.seasonLevelHistory[_j], context);
					_seasonLevelHistory = SeasonContext.FbSeasonContext.CreateSeasonLevelHistoryVector(builder, context, __seasonLevelHistory);
				}
				return SeasonContext.FbSeasonContext.CreateFbSeasonContext(builder, context,
					_o.ownerEntHandle,
					_currentSeasonGuid,
					_currentSeasonSliceGuid,
					_pendingSeasonRewards,
					_claimedSeasonRewards,
					_premiumPassesOwnedGuids,
					_o.cheatSeasonTimeShiftHours,
					_selectedRewardsSeasonGuid,
					_allRewardSeasonsProgress,
					_o.itemUnlockProgressLevel,
					_seasonLevelHistory);
			}
		}
		#endif

		EntityHandle ownerEntHandle = new EntityHandle();

		string currentSeasonGuid = string.Empty;
		string currentSeasonSliceGuid = string.Empty;
		List<PendingSeasonReward> pendingSeasonRewards = new List<PendingSeasonReward>();
		List<ClaimedSeasonReward> claimedSeasonRewards = new List<ClaimedSeasonReward>();
		List<string> premiumPassesOwnedGuids = new List<string>();
		int cheatSeasonTimeShiftHours = 0;
		string selectedRewardsSeasonGuid = string.Empty;
		List<SeasonProgress> allRewardSeasonsProgress = new List<SeasonProgress>();
		int itemUnlockProgressLevel = 0;
		List<SeasonLevelHistoryEntry> seasonLevelHistory = new List<SeasonLevelHistoryEntry>();

		public EntityHandle GetOwnerEntityHandle()
		{
			return this.ownerEntHandle;
		}

		public void SetOwnerEntityHandle(EntityHandle setOwnerHandle)
		{
			this.ownerEntHandle = setOwnerHandle;
		}

		public string GetCurrentSeasonGuid()
		{
			return this.currentSeasonGuid;
		}

		public string GetCurrentSeasonSliceGuid()
		{
			return this.currentSeasonSliceGuid;
		}

		public string SetCurrentSeasonGuid(string setCurrentSeasonGuid)
		{
			return this.currentSeasonGuid = setCurrentSeasonGuid;
		}

		public string SetCurrentSeasonSliceGuid(string setCurrentSeasonSliceGuid)
		{
			return this.currentSeasonSliceGuid = setCurrentSeasonSliceGuid;
		}

		public void GetPendingSeasonRewards(List<PendingSeasonReward.IReadonly> results)
		{
			results.AddRange(pendingSeasonRewards);
		}

		public IReadOnlyList<PendingSeasonReward.IReadonly> GetPendingSeasonRewards()
		{
			return pendingSeasonRewards;
		}

		public string GetSelectedRewardsSeasonGuid()
		{
			return this.selectedRewardsSeasonGuid;
		}

		public void SetSelectedRewardsSeasonGuid(string setSelectedSeasonGuid)
		{
			this.selectedRewardsSeasonGuid = setSelectedSeasonGuid;
		}

		public IReadOnlyList<SeasonProgress.IReadonly> GetAllRewardSeasonsProgress()
		{
			return this.allRewardSeasonsProgress;
		}

		public IReadOnlyList<string> GetPremiumPassesOwnedGuids()
		{
			return this.premiumPassesOwnedGuids;
		}

		public void AddPremiumPassOwnedGuid(string premiumPassOwnedGuid)
		{
			if (string.IsNullOrEmpty(premiumPassOwnedGuid))
			{
				return;
			}

			if (!this.premiumPassesOwnedGuids.Contains(premiumPassOwnedGuid))
			{
				this.premiumPassesOwnedGuids.Add(premiumPassOwnedGuid);
			}
		}

		public void AddPendingSeasonReward(string seasonDataGuid, string seasonRewardDataGuid)
		{
			PendingSeasonReward reward = new PendingSeasonReward(seasonDataGuid, seasonRewardDataGuid);
			if (!PendingRewardExistsWithTransactionGuid(reward.GetTransactionGuid()))
			{
				pendingSeasonRewards.Add(reward);
			}
			else
			{
				Log.Error(LogGroups.Gameplay, "Trying to add a season reward multiple times. SeasonData-" + seasonDataGuid + "-SeasonRewardData:" + seasonRewardDataGuid);
			}
		}

		public bool TryFindPendingSeasonReward(string transactionGuid, out PendingSeasonReward.IReadonly result)
		{
			foreach (PendingSeasonReward reward in this.pendingSeasonRewards)
			{
				if (reward.GetTransactionGuid() == transactionGuid)
				{
					result = reward;
					return true;
				}
			}
			result = null;
			return false;
		}

		public bool IsSeasonRewardPending(string seasonRewardDataGuid)
		{
			foreach (PendingSeasonReward reward in this.pendingSeasonRewards)
			{
				if (reward.GetSeasonRewardDataGuid() == seasonRewardDataGuid)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsSeasonRewardClaimed(string seasonRewardDataGuid)
		{
			foreach (ClaimedSeasonReward reward in this.claimedSeasonRewards)
			{
				if (reward.GetSeasonRewardDataGuid() == seasonRewardDataGuid)
				{
					return true;
				}
			}
			return false;
		}

		public bool PendingRewardExistsWithTransactionGuid(string transactionGuid)
		{
			PendingSeasonReward.IReadonly foundReward;
			return this.TryFindPendingSeasonReward(transactionGuid, out foundReward);
		}

		public bool HasSeasonRewardBeenClaimed(string seasonRewardDataGuid)
		{
			foreach (ClaimedSeasonReward reward in this.claimedSeasonRewards)
			{
				if (reward.GetSeasonRewardDataGuid() == seasonRewardDataGuid)
				{
					return true;
				}
			}
			return false;
		}

		public SeasonContext CopyTo(SeasonContext copyTo)
		{
			copyTo.ownerEntHandle = this.ownerEntHandle;
			copyTo.currentSeasonGuid = currentSeasonGuid;
			copyTo.currentSeasonSliceGuid = currentSeasonSliceGuid;
			CoreUtilShared.ShallowCopyTo(premiumPassesOwnedGuids, copyTo.premiumPassesOwnedGuids);
			CoreUtilShared.CopyTo(pendingSeasonRewards, copyTo.pendingSeasonRewards);
			CoreUtilShared.CopyTo(claimedSeasonRewards, copyTo.claimedSeasonRewards);
			copyTo.cheatSeasonTimeShiftHours = this.cheatSeasonTimeShiftHours;
			copyTo.selectedRewardsSeasonGuid = this.selectedRewardsSeasonGuid;
			CoreUtilShared.CopyTo(allRewardSeasonsProgress, copyTo.allRewardSeasonsProgress);
			copyTo.itemUnlockProgressLevel = this.itemUnlockProgressLevel;
			CoreUtilShared.CopyTo(seasonLevelHistory, copyTo.seasonLevelHistory);
			return copyTo;
		}

		public int GetVerifyHash(VerifyHash hash)
		{
			hash.Advance(ownerEntHandle);
			hash.Advance(currentSeasonGuid);
			hash.Advance(currentSeasonSliceGuid);
			hash.AdvanceList(premiumPassesOwnedGuids);
			hash.AdvanceList(pendingSeasonRewards);
			hash.AdvanceList(claimedSeasonRewards);
			hash.Advance(cheatSeasonTimeShiftHours);
			hash.Advance(selectedRewardsSeasonGuid);
			hash.AdvanceList(allRewardSeasonsProgress);
			hash.Advance(itemUnlockProgressLevel);
			hash.AdvanceList(seasonLevelHistory);
			return hash.hash;
		}

		public void RemovePendingSeasonReward(string seasonRewardDataGuid)
		{
			pendingSeasonRewards.RemoveAll((i) => i.GetSeasonRewardDataGuid() == seasonRewardDataGuid);
		}

		public void GetClaimedSeasonRewards(List<ClaimedSeasonReward.IReadonly> results)
		{
			results.Clear();
			results.AddRange(claimedSeasonRewards);
		}

		public IReadOnlyList<ClaimedSeasonReward.IReadonly> GetClaimedSeasonRewards()
		{
			return claimedSeasonRewards;
		}

		public void AddClaimedSeasonReward(string seasonRewardDataGuid)
		{
			// Validate this claimed reward hasn't already been added
			if (this.HasSeasonRewardBeenClaimed(seasonRewardDataGuid))
			{
				return;
			}

			ClaimedSeasonReward reward = new ClaimedSeasonReward(seasonRewardDataGuid);
			claimedSeasonRewards.Add(reward);
		}

		public void CheatClearClaimedSeasonRewards()
		{
			claimedSeasonRewards.Clear();
			pendingSeasonRewards.Clear();
		}

		public int GetCheatSeasonTimeShiftHours()
		{
			return this.cheatSeasonTimeShiftHours;
		}

		public void SetCheatSeasonTimeShiftHours(int setSeasonTimeShiftHours)
		{
			this.cheatSeasonTimeShiftHours = setSeasonTimeShiftHours;
		}

		public void SetSeasonProgressLevel(string seasonDataGuid, int progressLevel)
		{
			foreach (SeasonProgress seasonProgress in this.allRewardSeasonsProgress)
			{
				if (seasonProgress.GetSeasonDataGuid() == seasonDataGuid)
				{
					seasonProgress.SetSeasonProgressLevel(progressLevel);
					return;
				}
			}

			this.allRewardSeasonsProgress.Add(new SeasonProgress(seasonDataGuid, progressLevel));
		}

		public int GetSeasonProgressLevel(string seasonDataGuid)
		{
			foreach (SeasonProgress seasonProgress in this.allRewardSeasonsProgress)
			{
				if (seasonProgress.GetSeasonDataGuid() == seasonDataGuid)
				{
					return seasonProgress.GetSeasonProgressLevel();
				}
			}

			return 0;
		}

		public void IncrementSeasonProgressLevel(string seasonDataGuid, int amount)
		{
			foreach (SeasonProgress seasonProgress in this.allRewardSeasonsProgress)
			{
				if (seasonProgress.GetSeasonDataGuid() == seasonDataGuid)
				{
					seasonProgress.IncrementSeasonProgressLevel(amount);
					return;
				}
			}

			this.allRewardSeasonsProgress.Add(new SeasonProgress(seasonDataGuid, amount));
		}

		public int GetSeasonItemUnlockProgressLevel()
		{
			return this.itemUnlockProgressLevel;
		}

		public void SetSeasonItemUnlockProgressLevel(int progressLevel)
		{
			this.itemUnlockProgressLevel = progressLevel;
		}

		public int IncrementSeasonItemUnlockProgressLevel(int amount)
		{
			this.itemUnlockProgressLevel += amount;
			return this.itemUnlockProgressLevel;
		}

		public IReadOnlyList<SeasonLevelHistoryEntry> GetSeasonLevelHistory()
		{
			return this.seasonLevelHistory;
		}

		public void AddSeasonLevelHistoryEntry(string seasonDataGuid, int seasonLevel)
		{
			if (!IEnumerableUtility.Contains(this.seasonLevelHistory, (SeasonLevelHistoryEntry i) => i.GetSeasonDataGuid() == seasonDataGuid))
			{
				this.seasonLevelHistory.Add(new SeasonLevelHistoryEntry(seasonDataGuid, seasonLevel));
			}
		}
	}
}
