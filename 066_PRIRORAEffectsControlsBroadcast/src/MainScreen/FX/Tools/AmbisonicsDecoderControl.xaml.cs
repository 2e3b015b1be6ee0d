/*
 * Builds a fixed 3D device model once, at construction, by filling mesh geometries that
 * InitializeComponent assigns from the XAML. BuildModel lays out every part in model units around
 * a unit body centred at the origin. SetCuboid replaces a mesh's contents with a box, while
 * AddCylinder and AddArrow append prisms through AddTriangle, so several parts can share one mesh.
 * No view model state is read, and the geometry does not change afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using PRIRORA.Effects.ViewModels.Tools;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    public partial class AmbisonicsDecoderControl : UserControl
    {
        /// <summary>
        /// Twelve triangles, two per box face, over the eight corners SetCuboid lays out, where
        /// corner index bit 0 selects +X, bit 1 +Y and bit 2 +Z. Every cuboid mesh shares this one
        /// instance, so it must not be appended to.
        /// </summary>
        private static readonly Int32Collection s_cuboidMeshTriangleIndices = new Int32Collection
        {
            2, 3, 1, 2, 1, 0, 7, 1, 3, 7, 5, 1, 6, 5, 7,
            6, 4, 5, 6, 2, 0, 6, 0, 4, 2, 7, 3, 2, 6, 7, 0, 1, 5, 0, 5, 4
        };

        public AmbisonicsDecoderControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns the mesh fields this fills.
            BuildModel();
        }

        private void BuildModel()
        {
            SetCuboid(m_BodyMesh, new Point3D(0, 0, 0), 1, 1, 1);

            // Height 0.2 centred at y -0.6 spans -0.7 to -0.5, meeting the body's bottom face.
            SetCuboid(m_BaseMesh, new Point3D(0, -0.6, 0), 0.6, 0.2, 0.6);

            // The body runs 0.12 × 0.6 = 0.072 outward from the side face, then the narrower tip
            // another 0.048, ending at x -0.62.
            AddArrow(m_LeftArrowMesh, new Point3D(-0.5, 0, 0),
                new Vector3D(-0.12, 0, 0), 0.2, 0.1, 0.6, 0.4);

            AddArrow(m_RightArrowMesh, new Point3D(+0.5, 0, 0), new Vector3D(+0.12, 0, 0), 0.2, 0.1, 0.6, 0.4);

            AddCylinder(m_OuterDiscsMesh, new Point3D(-0.2, 0.15, 0.5), new Vector3D(0, 0, +0.08), 0.15);
            AddCylinder(m_OuterDiscsMesh, new Point3D(+0.2, 0.15, 0.5), new Vector3D(0, 0, +0.08), 0.15);

            // Inner discs start at z 0.58, the front face of the outer discs (0.5 + 0.08), so they
            // sit on them.
            AddCylinder(m_InnerDiscsMesh, new Point3D(-0.2, 0.15, 0.58), new Vector3D(0, 0, +0.01), 0.06);
            AddCylinder(m_InnerDiscsMesh, new Point3D(+0.2, 0.15, 0.58), new Vector3D(0, 0, +0.01), 0.06);

            // Depth 0.04 centred at z 0.52 spans 0.50 to 0.54; the markers below start at 0.54 on
            // its face, spaced 0.1 apart across its 0.6 width.
            SetCuboid(m_FrontPanelMesh, new Point3D(0, -0.2, 0.52), 0.6, 0.2, 0.04);
            AddCylinder(m_FrontMarker1Mesh, new Point3D(-0.2, -0.2, 0.54), new Vector3D(0, 0, +0.01), 0.04);
            AddCylinder(m_FrontMarker2Mesh, new Point3D(-0.1, -0.2, 0.54), new Vector3D(0, 0, +0.01), 0.04);
            AddCylinder(m_FrontMarker3Mesh, new Point3D(0, -0.2, 0.54), new Vector3D(0, 0, +0.01), 0.04);
            AddCylinder(m_FrontMarker4Mesh, new Point3D(0.1, -0.2, 0.54), new Vector3D(0, 0, +0.01), 0.04);
            AddCylinder(m_FrontMarker5Mesh, new Point3D(0.2, -0.2, 0.54), new Vector3D(0, 0, +0.01), 0.04);

            AddCylinder(m_TopCylinderMesh, new Point3D(0, 0.5, 0), new Vector3D(0, 0.1, 0), 0.25);
        }

        /// <summary>
        /// Replaces, rather than appends to, the mesh's positions and indices, so it has to run
        /// before any AddCylinder on the same mesh.
        /// </summary>
        private void SetCuboid(MeshGeometry3D mesh, Point3D center, double width,
            double height, double depth)
        {
            double cubeWidth = width / 2;
            double yHalf = height / 2;
            double cubeDepth = depth / 2;

            mesh.Positions = new Point3DCollection
            {
                new Point3D(center.X - cubeWidth, center.Y - yHalf, center.Z - cubeDepth),
                new Point3D(center.X + cubeWidth, center.Y - yHalf, center.Z - cubeDepth),
                new Point3D(center.X - cubeWidth, center.Y + yHalf, center.Z - cubeDepth),
                new Point3D(center.X + cubeWidth, center.Y + yHalf, center.Z - cubeDepth),
                new Point3D(center.X - cubeWidth, center.Y - yHalf, center.Z + cubeDepth),
                new Point3D(center.X + cubeWidth, center.Y - yHalf, center.Z + cubeDepth),
                new Point3D(center.X - cubeWidth, center.Y + yHalf, center.Z + cubeDepth),
                new Point3D(center.X + cubeWidth, center.Y + yHalf, center.Z + cubeDepth)
            };
            mesh.TriangleIndices = s_cuboidMeshTriangleIndices;
        }

        private void AddTriangle(MeshGeometry3D mesh, Point3D point0, Point3D point1,
            Point3D point2)
        {
            // Each triangle gets three fresh positions, so no vertex is shared between triangles.
            int offset = mesh.Positions.Count;
            mesh.Positions.Add(point0);
            mesh.Positions.Add(point1);
            mesh.Positions.Add(point2);
            mesh.TriangleIndices.Add(offset);
            mesh.TriangleIndices.Add(offset + 1);
            mesh.TriangleIndices.Add(offset + 2);
        }

        private void AddArrow(MeshGeometry3D mesh, Point3D start, Vector3D direction,
            double bodyRadius,
            double tipRadius, double bodyLength, double tipLength, int? segments = null)
        {
            // Body
            AddCylinder(mesh, start, direction * bodyLength, bodyRadius, segments);

            // Tip
            AddCylinder(mesh, start + direction * bodyLength, direction * tipLength,
                tipRadius, segments);
        }

        /// <summary>
        /// Appends a closed n-sided prism made of two caps and a tube, which is 4n triangles and
        /// 12n positions.
        /// </summary>
        private void AddCylinder(MeshGeometry3D mesh, Point3D start, Vector3D axis,
            double radius,
            int? segments = null)
        {
            // The default is radius × 256, truncated: 38 for radius 0.15 and 10 for 0.04. A radius
            // below 1/256 gives zero, and nothing is added.
            int n = segments ?? (int) (radius * 256);
            // Both forms have zero dot product with the axis. The first is used when Z is clearly
            // nonzero, because its X component equals Z; the second is nonzero for any axis that
            // isn't near zero length.
            Vector3D uNormalized = axis.Z < -0.01 || axis.Z > 0.01
                ? new Vector3D(axis.Z, axis.Z, -axis.X - axis.Y)
                : new Vector3D(-axis.Y - axis.Z, axis.X, axis.X);
            Vector3D vNormalized = Vector3D.CrossProduct(uNormalized, axis);

            // Scale to radii
            uNormalized *= radius / uNormalized.Length;
            vNormalized *= radius / vNormalized.Length;

            double angle = 0;
            double angleStep = 2 * System.Math.PI / n;

            // Front side
            for (int i = 0; i < n; ++i)
            {
                Point3D point1 = start + System.Math.Cos(angle) * uNormalized +
                                 System.Math.Sin(angle) * vNormalized;
                angle += angleStep;
                Point3D point2 = start + System.Math.Cos(angle) * uNormalized +
                                 System.Math.Sin(angle) * vNormalized;
                AddTriangle(mesh, start, point1, point2);
            }

            // Back side
            Point3D center = start + axis;
            angle = 0;
            for (int i = 0; i < n; ++i)
            {
                Point3D point1 = center + System.Math.Cos(angle) * uNormalized + System.Math.Sin(angle) * vNormalized;
                angle += angleStep;
                Point3D point2 = center + System.Math.Cos(angle) * uNormalized + System.Math.Sin(angle) * vNormalized;
                // The points are passed in the reverse order from the front cap, so the back cap's
                // winding, and so its facing, is opposite.
                AddTriangle(mesh, center, point2, point1);
            }

            // Tube body
            angle = 0;
            for (int i = 0; i < n; ++i)
            {
                Point3D circle1Point1 = start + System.Math.Cos(angle) * uNormalized +
                                        System.Math.Sin(angle) * vNormalized;
                angle += angleStep;
                Point3D circle1Point2 = start + System.Math.Cos(angle) * uNormalized +
                                        System.Math.Sin(angle) * vNormalized;
                Point3D circle2Point1 = circle1Point1 + axis;
                Point3D circle2Point2 = circle1Point2 + axis;
                // Two triangles per segment form the quad between matching edges of the two rims.
                AddTriangle(mesh, circle1Point1, circle2Point1, circle1Point2);
                AddTriangle(mesh, circle1Point2, circle2Point1, circle2Point2);
            }
        }
    }
}
