using System.IO;

namespace StmParser
{
    ///<summary> Директива: настраивает скрипт при чтении, при выполнении ничего не делает </summary>
    public abstract class DrctStmBase : StmBase
    {
        public override void Save(BinaryWriter bw)
        {
            // The byte 2 marks a directive. Subclasses follow it with group and type bytes.
            bw.Write((byte)2);
        }
        
        /// <summary> Загружает директиву по её группе и типу из уже созданного потока </summary>
        public static new DrctStmBase Load(BinaryReader br)
        {
            // The marker byte is already consumed, so the stream starts at group and type.
            byte g = br.ReadByte(), t = br.ReadByte();
            if (g == 1 && t == 1) return DirectiveSingleDefinition.Load(br);
            throw new ScriptException($"Unknown directive type {g}:{t}");
        }
    }
}
