// Stand-in for the missing Karta renderer: the map workflow (which painting cycles and labels go to which buffer).
namespace Karta.MapPainting
{
    public abstract class MapWorkflowInstruction
    {
        protected MapWorkflowInstruction(string sourceBufferName, string destinationBufferName, int minCycle, int maxCycle, bool labels)
        {
            this.SourceBufferName = sourceBufferName;
            this.DestinationBufferName = destinationBufferName;
            this.MinCycle = minCycle;
            this.MaxCycle = maxCycle;
            this.Labels = labels;
        }

        public string SourceBufferName { get; private set; }

        public string DestinationBufferName { get; private set; }

        public int MinCycle { get; private set; }

        public int MaxCycle { get; private set; }

        public bool Labels { get; private set; }
    }

    public class RenderBufferToBufferWorkflowInstruction : MapWorkflowInstruction
    {
        public RenderBufferToBufferWorkflowInstruction(string sourceBufferName, string destinationBufferName)
            : base(sourceBufferName, destinationBufferName, 0, 0, false)
        {
        }
    }

    public class RenderBufferToOutputWorkflowInstruction : MapWorkflowInstruction
    {
        public RenderBufferToOutputWorkflowInstruction(string sourceBufferName)
            : base(sourceBufferName, null, 0, 0, false)
        {
        }
    }

    public class RenderCyclesToBufferWorkflowInstruction : MapWorkflowInstruction
    {
        public RenderCyclesToBufferWorkflowInstruction(string bufferName, int minCycle, int maxCycle)
            : base(null, bufferName, minCycle, maxCycle, false)
        {
        }
    }

    public class RenderCyclesToOutputWorkflowInstruction : MapWorkflowInstruction
    {
        public RenderCyclesToOutputWorkflowInstruction(int minCycle, int maxCycle)
            : base(null, null, minCycle, maxCycle, false)
        {
        }
    }

    public class RenderLabelsToBufferWorkflowInstruction : MapWorkflowInstruction
    {
        public RenderLabelsToBufferWorkflowInstruction(string bufferName, int minCycle, int maxCycle)
            : base(null, bufferName, minCycle, maxCycle, true)
        {
        }
    }

    public class RenderLabelsToOutputWorkflowInstruction : MapWorkflowInstruction
    {
        public RenderLabelsToOutputWorkflowInstruction(int minCycle, int maxCycle)
            : base(null, null, minCycle, maxCycle, true)
        {
        }
    }
}
