// Stand-in for the missing Brejc.Cartography library: automatic label placement (labels, their candidate placements and a greedy solver).
using System.Collections.Generic;
using Brejc.Geometry;

namespace Brejc.Cartography.AutoLabelPlacement
{
    public interface ILabel
    {
        // The map element (symbol) that owns the label.
        object MapElement { get; }

        // Candidate placements, the preferred first.
        IEnumerable<ILabelPlacement> ListPlacementCandidates();
    }

    public interface ILabelPlacement
    {
        int PlacementId { get; set; }

        ILabel Label { get; }

        // The view rectangles the placement covers.
        IEnumerable<Bounds2> Mbrs { get; }
    }

    public class LabelPlacementProblem
    {
        private readonly List<ILabel> labels = new List<ILabel>();

        public void AddLabel(ILabel label)
        {
            this.labels.Add(label);
        }

        // Takes each label in turn and gives it its first candidate that overlaps no placed label; labels with none are left out.
        public LabelPlacementSolution Solve()
        {
            LabelPlacementSolution solution = new LabelPlacementSolution();
            int nextId = 0;
            foreach (ILabel label in this.labels)
            {
                foreach (ILabelPlacement candidate in label.ListPlacementCandidates())
                {
                    candidate.PlacementId = nextId++;
                    solution.AddTriedMbrs(candidate.Mbrs);
                    if (!solution.Collides(candidate))
                    {
                        solution.AddPlacement(candidate);
                        break;
                    }
                }
            }

            return solution;
        }
    }

    public class LabelPlacementSolution
    {
        private readonly List<ILabelPlacement> placements = new List<ILabelPlacement>();
        private readonly Dictionary<object, List<ILabelPlacement>> placementsByElement = new Dictionary<object, List<ILabelPlacement>>();
        private readonly List<Bounds2> triedMbrs = new List<Bounds2>();

        public IEnumerable<Bounds2> TriedMbrs
        {
            get { return this.triedMbrs; }
        }

        public IEnumerable<ILabelPlacement> EnumerateLabelsForMapElement(object mapElement)
        {
            List<ILabelPlacement> list;
            if (this.placementsByElement.TryGetValue(mapElement, out list))
                return list;
            return new ILabelPlacement[0];
        }

        public bool IsLabelInCollision(int placementId)
        {
            foreach (ILabelPlacement placement in this.placements)
            {
                if (placement.PlacementId == placementId)
                {
                    foreach (ILabelPlacement other in this.placements)
                    {
                        if (other != placement && Overlap(placement, other))
                            return true;
                    }
                }
            }

            return false;
        }

        public void AddPlacement(ILabelPlacement placement)
        {
            this.placements.Add(placement);
            List<ILabelPlacement> list;
            if (!this.placementsByElement.TryGetValue(placement.Label.MapElement, out list))
            {
                list = new List<ILabelPlacement>();
                this.placementsByElement.Add(placement.Label.MapElement, list);
            }

            list.Add(placement);
        }

        public bool Collides(ILabelPlacement candidate)
        {
            foreach (ILabelPlacement placement in this.placements)
            {
                if (Overlap(candidate, placement))
                    return true;
            }

            return false;
        }

        internal void AddTriedMbrs(IEnumerable<Bounds2> mbrs)
        {
            this.triedMbrs.AddRange(mbrs);
        }

        private static bool Overlap(ILabelPlacement a, ILabelPlacement b)
        {
            foreach (Bounds2 mbrA in a.Mbrs)
            {
                foreach (Bounds2 mbrB in b.Mbrs)
                {
                    if (mbrA.Intersects(mbrB))
                        return true;
                }
            }

            return false;
        }
    }
}
