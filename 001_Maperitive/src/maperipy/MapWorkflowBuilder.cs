using System;
using System.CodeDom.Compiler;
using IronPython.Runtime;
using IronPython.Runtime.Operations;
using Karta.MapPainting;

namespace maperipy {
  [GeneratedCodeAttribute("python", "1.0")]
  public class MapWorkflowBuilder : IDisposable {
    private bool disposed = false;
  
    private readonly Karta.IMap map;
  
    [MaperipyDocsIgnore]
    public MapWorkflowBuilder(Karta.IMap map) {
      this.map = map;
      //disable map painting events from the map
      map.PaintingSuspended = true;
      //it will be resumed again after the workflow instructions have been drawn
  
      //clear the workflow
      map.WorkflowInstructions.Clear();
    }
  
    public MapWorkflowBuilder buffer_to_buffer(string source_buffer_name, string destination_buffer_name) {
      map.WorkflowInstructions.Add(new RenderBufferToBufferWorkflowInstruction(source_buffer_name, destination_buffer_name));
      return this;
    }
  
    public MapWorkflowBuilder buffer_to_output(string buffer_name) {
      map.WorkflowInstructions.Add(new RenderBufferToOutputWorkflowInstruction(buffer_name));
      return this;
    }
  
    public MapWorkflowBuilder cycles_to_buffer(string buffer_name, int min_cycle, int max_cycle) {
      map.WorkflowInstructions.Add(new RenderCyclesToBufferWorkflowInstruction(buffer_name, min_cycle, max_cycle));
      return this;
    }
  
    public MapWorkflowBuilder cycles_to_output(int min_cycle, int max_cycle) {
      map.WorkflowInstructions.Add(new RenderCyclesToOutputWorkflowInstruction(min_cycle, max_cycle));
      return this;
    }
  
    public MapWorkflowBuilder cycles_to_output(int cycle) {
      map.WorkflowInstructions.Add(new RenderCyclesToOutputWorkflowInstruction(cycle, cycle + 1));
      return this;
    }
  
    public MapWorkflowBuilder labels_to_output(int min_cycle, int max_cycle) {
      map.WorkflowInstructions.Add(new RenderLabelsToOutputWorkflowInstruction(min_cycle, max_cycle));
      return this;
    }
  
    public MapWorkflowBuilder labels_to_buffer(string buffer_name, int min_cycle, int max_cycle) {
      map.WorkflowInstructions.Add(new RenderLabelsToBufferWorkflowInstruction(buffer_name, min_cycle, max_cycle));
      return this;
    }
  
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  
    protected virtual void Dispose(bool disposing) {
      if (!disposed) {
        if (disposing) {
          //resume painting of the map
          map.PaintingSuspended = false;
        }
        //set flag so we don't do this several times
        disposed = true;
      }
    }
  }
}
