// Stand-in for the simulation's placement of a face decal (continued; not rebuilt here): which
// decal, where on the face and at what scale, as saved and loaded.
using FixedPointy;
using LansaLix.Ares.Networking;

namespace LansaLix.Ares
{
    public partial struct CharacterFaceDecalPlacement : IVerifyHash
    {
        private string decalDataGuid;

        public FixVec2 NormalizedPosition { get; private set; }
        public Fix NormalizedScale { get; private set; }

        public static CharacterFaceDecalPlacement FromCharacterFaceDecalData(CharacterFaceDecalData data) =>
            new CharacterFaceDecalPlacement { decalDataGuid = data.Guid, NormalizedPosition = data.PositionOffset, NormalizedScale = Fix.One };

        public static CharacterFaceDecalPlacement FromCharacterFaceDecalRaw(CharacterFaceDecalRaw raw) =>
            new CharacterFaceDecalPlacement { decalDataGuid = raw.decalDataGuid, NormalizedPosition = new FixVec2(new Fix(raw.positionXRaw), new Fix(raw.positionYRaw)), NormalizedScale = new Fix(raw.scaleRaw) };

        public CharacterFaceDecalRaw ToCharacterFaceDecalRaw() =>
            new CharacterFaceDecalRaw { decalDataGuid = decalDataGuid, positionXRaw = NormalizedPosition.X.Raw, positionYRaw = NormalizedPosition.Y.Raw, scaleRaw = NormalizedScale.Raw };

        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(decalDataGuid);
            hash.Advance(NormalizedPosition);
            hash.Advance(NormalizedScale);
            return hash.hash;
        }
    }
}
