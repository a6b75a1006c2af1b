using System.IO;

namespace StmParser
{
    ///<summary> Оператор: действие при выполнении скрипта </summary>
    public abstract class OperStmBase : StmBase
    {
        public override void Save(BinaryWriter bw)
        {
            // Kind byte 1 matches case 1 in StmBase.Load; subclasses write group and type bytes
            // after it.
            bw.Write((byte)1);
        }
        
        /// <summary> Загружает оператор по его группе и типу из уже созданного потока </summary>
        public static new OperStmBase Load(BinaryReader br)
        {
            // Group is read before type. Only group 6 is known, and any other pair throws with
            // both values, e.g. "6:4".
            byte g = br.ReadByte(), t = br.ReadByte();
            if (g == 6)
                switch (t)
                {
                    case 1: return OperSleep.Load(br);
                    case 2: return OperRandom.Load(br);
                    case 3: return OperOutput.Load(br);
                    case 129: return OperConstSleep.Load(br);
                    case 131: return OperConstOutput.Load(br);
                }
            throw new ScriptException($"Unknown operator type {g}:{t}");
        }
    }
}
