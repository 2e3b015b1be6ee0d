namespace PRIRORA.GUIUtils.ThreeD
{
    using System;
    using System.Dynamic;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// MeshBuilder helper class.
    /// </summary>
    public static class MeshBuilder
    {
        /// <summary>
        /// Returns a vector of length factor pointing the same way as unitVector, so the input need
        /// not be a unit vector. A zero-length input gives NaN components. Example: (3, 4, 0)
        /// scaled to 10 gives (6, 8, 0).
        /// </summary>
        private static Vector3D Scale(this Vector3D unitVector, double factor)
        {
            double scaledFactor = factor / unitVector.Length;
            return new Vector3D(unitVector.X * scaledFactor, unitVector.Y * scaledFactor, unitVector.Z * scaledFactor);
        }

        /// <summary>
        /// Add triangle to the mesh.
        /// </summary>
        /// <param name="mesh">The mesh.</param>
        /// <param name="vertexA">The vertex A.</param>
        /// <param name="vertexB">The vertex B.</param>
        /// <param name="vertexC">The vertex C.</param>
        public static void AddTriangle(this MeshGeometry3D mesh, Point3D vertexA, Point3D vertexB, Point3D vertexC)
        {
            // The three vertices are appended fresh, so each triangle owns its own positions and
            // never shares vertices with its neighbours. The triangle indices are offsets from the
            // count taken before the append.
            int count = mesh.Positions.Count;
            mesh.Positions.Add(vertexA);
            mesh.Positions.Add(vertexB);
            mesh.Positions.Add(vertexC);
            mesh.TriangleIndices.Add(count);
            mesh.TriangleIndices.Add(count + 1);
            mesh.TriangleIndices.Add(count + 2);
        }

        /// <summary>
        /// Add rectangle.
        /// </summary>
        /// <param name="mesh">MeshGeometry3D.</param>
        /// <param name="vertexA">Point3D.</param>
        /// <param name="vertexB">Point3D.</param>
        /// <param name="vertexC">Point3D.</param>
        /// <param name="vertexD">Point3D.</param>
        public static void AddRectangle(this MeshGeometry3D mesh, Point3D vertexA, Point3D vertexB, Point3D vertexC, Point3D vertexD)
        {
            // The two triangles share the diagonal A-C. Vertices should go round the quad in
            // order, so that both triangles wind the same way and face the same side.
            mesh.AddTriangle(vertexA, vertexB, vertexC);
            mesh.AddTriangle(vertexC, vertexD, vertexA);
        }

        /// <summary>
        /// Add cylinder to the mesh.
        /// </summary>
        /// <param name="mesh">
        /// Mesh to add to.
        /// </param>
        /// <param name="endCentre">
        /// Centre of the end of the cylinder.
        /// </param>
        /// <param name="axis">
        /// Axis of cylinder.
        /// </param>
        /// <param name="radius">
        /// Radius of cylinder.
        /// </param>
        /// <param name="numSides">
        /// Number of sides in the cross-section of the cylinder. Equals radius * 256 * (difference between 'endAngle' and 'startAngle' divided by 2 * PI) by default.
        /// </param>
        /// <param name="addEndCap1">
        /// Whether to add an end cap. Default is false.
        /// </param>
        /// <param name="addEndCap2">
        /// Whether to add another end cap. Default is false.
        /// </param>
        /// <param name="startAngle">
        /// Start angle, in radians. Default is 0.
        /// </param>
        /// <param name="endAngle">
        /// End angle, in radians. Default is 2π.
        /// </param>
        /// <param name="radius2">
        /// Second cylinder radius. Set to null to use 'radius'. Default is null.
        /// </param>
        public static void AddCylinder(this MeshGeometry3D mesh, Point3D endCentre, Vector3D axis, double radius, int? numSides = null, bool addEndCap1 = false, bool addEndCap2 = false, double startAngle = 0, double endAngle = 2 * Math.PI, double? radius2 = null)
        {
            // The default side count grows with radius and with the swept angle. Example: radius
            // 0.5 over the full circle gives 128 sides. A radius below about 1/256 gives 0 sides,
            // and then deltaTheta is infinite and no triangles are added.
            numSides = numSides ?? (int)(radius * 256 * ((endAngle - startAngle) / (2 * Math.PI)));
            radius2 = radius2 ?? radius;

            // The difference in angles between subsequent lines along the circumference of the cylinder.
            double deltaTheta = (endAngle - startAngle) / numSides.Value;

            // Compute two vectors which are at right angles to the axis and each other.
            Vector3D v = (axis.Z < -0.01) || (axis.Z > 0.01)
                ? new Vector3D(axis.Z, axis.Z, -axis.X - axis.Y)
                : new Vector3D(-axis.Y - axis.Z, axis.X, axis.X);
            // The cross product is at right angles to both v and the axis. With v also at right
            // angles to the axis, this gives two perpendicular directions that span the
            // cross-section plane.
            var w = Vector3D.CrossProduct(v, axis);
            v *= radius / v.Length;
            w *= radius / w.Length;
            // The far-end vectors are the near-end ones rescaled to radius2, so both ends start at
            // the same angle. A radius of 0 divides by zero here.
            var oppV = v * (radius2.Value / radius);
            var oppW = w * (radius2.Value / radius);

            // Add a cap at the first end of the cylinder.
            if (addEndCap1)
            {
                // Now create the end cap.
                double cnt = startAngle;

                // Each cap triangle is a fan slice from the centre. Cap 1 uses the order (centre,
                // current, next), and cap 2 below uses the reverse order, so the two caps face
                // opposite ways.
                for (int i = 0; i < numSides; i++)
                {
                    Point3D nextVertex = endCentre + (Math.Cos(cnt) * v) + (Math.Sin(cnt) * w);

                    // Get the next vertex around the circle.
                    cnt += deltaTheta;
                    Point3D currentVertex = endCentre + (Math.Cos(cnt) * v) + (Math.Sin(cnt) * w);

                    // Add the triangle to the cylinder.
                    mesh.AddTriangle(endCentre, nextVertex, currentVertex);
                }
            }

            // The second end lies at endCentre + axis, so the length of the axis is the length of
            // the cylinder.
            if (addEndCap2)
            {
                // Compute the centre of the second end of the cylinder, and create that end cap too.
                Point3D oppCentre = endCentre + axis;
                double cnt = startAngle;

                for (int i = 0; i < numSides; i++)
                {
                    // Get the current vertex around the circle.
                    Point3D nextVertex = oppCentre + (Math.Cos(cnt) * oppV) + (Math.Sin(cnt) * oppW);

                    // Get the next vertex around the circle.
                    cnt += deltaTheta;
                    Point3D currentVertex = oppCentre + (Math.Cos(cnt) * oppV) + (Math.Sin(cnt) * oppW);

                    // Add the triangle to the cylinder.
                    mesh.AddTriangle(oppCentre, currentVertex, nextVertex);
                }
            }

            // Now iterate over the outside wall of the cylinder. First index basically
            // cycles around the circumference of the cylinder, with each iteration cycling partially around.
            double cnt2 = startAngle;
            // Each side step adds two triangles that join an arc segment on the near ring to the
            // matching segment on the far ring.
            for (int i = 0; i < numSides; i++)
            {
                // Get the vertices in the first circle for the current two triangles.
                var cosTheta = Math.Cos(cnt2);
                var sinTheta = Math.Sin(cnt2);
                var firstCircleCurrentVertex = endCentre + (cosTheta * v) + (sinTheta * w);
                var firstCircleOppVertex = endCentre + (cosTheta * oppV) + (sinTheta * oppW) + axis;

                // Get the vertices in the next circle for the two current triangles.
                // Get the next vertex around the circle.
                cnt2 += deltaTheta;
                cosTheta = Math.Cos(cnt2);
                sinTheta = Math.Sin(cnt2);
                var secondCircleCurrentVertex = endCentre + (cosTheta * v) + (sinTheta * w);
                var secondCircleOppVertex = endCentre + (cosTheta * oppV) + (sinTheta * oppW) + axis;

                // Add the two triangles which are formed by these vertices, which lie on both ends,
                // then add the triangles formed by these vertices which lie between the two ends.
                mesh.AddTriangle(firstCircleCurrentVertex, firstCircleOppVertex, secondCircleCurrentVertex);
                // Both wall triangles share the diagonal from firstCircleOppVertex to
                // secondCircleCurrentVertex and keep the same winding.
                mesh.AddTriangle(secondCircleCurrentVertex, firstCircleOppVertex, secondCircleOppVertex);
            }
        }

        /// <summary>
        /// Add top half of a sphere.
        /// </summary>
        /// <param name="mesh">
        /// Mesh to add to.
        /// </param>
        /// <param name="centre">
        /// Centre of sphere.
        /// </param>
        /// <param name="radius">
        /// Radius of sphere.
        /// </param>
        /// <param name="numPhi">
        /// Number of divisions in Phi. Equals radius * 128 by default.
        /// </param>
        /// <param name="numTheta">
        /// Number of divisions in Theta. Equals radius * 256 * (difference between 'endTheta' and 'startTheta' divided by 2 * PI) by default.
        /// </param>
        /// <param name="startTheta">
        /// Minimum value of Theta. Default is 0.
        /// </param>
        /// <param name="endTheta">
        /// Maximum value of Theta. Default is 2π.
        /// </param>
        public static void AddTopHalfSphere(this MeshGeometry3D mesh, Point3D centre, double radius, int? numPhi = null, int? numTheta = null, double startTheta = 0, double endTheta = 2 * Math.PI)
        {
            // Default example: radius 1 gives 128 phi rings and 256 theta steps over the full
            // turn. A radius below 1/128 gives 0 rings and adds nothing.
            numPhi = numPhi ?? (int)(radius * 128);
            numTheta = numTheta ?? (int)(radius * 256 * ((endTheta - startTheta) / (2 * Math.PI)));

            // Calculate the change in angle phi for each iteration.
            double halfdPhi = Math.PI / (numPhi.Value * 2);

            // Calculate the change in angle theta for each iteration.
            double dTheta = (endTheta - startTheta) / numTheta.Value;

            // Store the entire y-value at both the current and next phi levels.
            double phi = 0;
            // The names are swapped relative to their use. "sinPhi" holds radius*cos(phi) and is
            // used as the height (Y), and "cosPhi" holds radius*sin(phi) and is used as the ring
            // radius. So phi is measured from the +Y pole.
            double currentsinPhi = radius * Math.Cos(phi);
            double currentcosPhi = radius * Math.Sin(phi);

            // halfdPhi is (pi/2)/numPhi, so after numPhi rings phi reaches pi/2. The sweep covers
            // only the half above centre.Y, from the pole down to the equator.
            for (int i = 0; i < numPhi; i++)
            {
                double nextPhi = phi + halfdPhi;
                double nextsinPhi = radius * Math.Cos(nextPhi);
                double nextcosPhi = radius * Math.Sin(nextPhi);

                double theta = startTheta;

                // Store the entire vector component values and vertex for the current and next theta for the current and next phi.
                var curphiCurtheta = new Point3D(centre.X + (currentcosPhi * Math.Cos(theta)), centre.Y + currentsinPhi, centre.Z + (currentcosPhi * Math.Sin(theta)));
                var nextphiCurtheta = new Point3D(centre.X + (nextcosPhi * Math.Cos(theta)), centre.Y + nextsinPhi, centre.Z + (nextcosPhi * Math.Sin(theta)));

                for (int j = 0; j < numTheta; j++)
                {
                    double nextTheta = theta + dTheta;
                    var curphiNexttheta = new Point3D(centre.X + (currentcosPhi * Math.Cos(nextTheta)), centre.Y + currentsinPhi, centre.Z + (currentcosPhi * Math.Sin(nextTheta)));
                    var nextphiNexttheta = new Point3D(centre.X + (nextcosPhi * Math.Cos(nextTheta)), centre.Y + nextsinPhi, centre.Z + (nextcosPhi * Math.Sin(nextTheta)));

                    // Build triangles from the four chosen vertices.
                    mesh.AddTriangle(curphiCurtheta, nextphiNexttheta, nextphiCurtheta);
                    mesh.AddTriangle(curphiCurtheta, curphiNexttheta, nextphiNexttheta);

                    theta = nextTheta;
                    // The next-theta points are carried forward, so each vertex is computed only
                    // once per ring step.
                    curphiCurtheta = curphiNexttheta;
                    nextphiCurtheta = nextphiNexttheta;
                }

                phi = nextPhi;
                currentsinPhi = nextsinPhi;
                currentcosPhi = nextcosPhi;
            }
        }

        /// <summary>
        /// Like AddCylinder, but vertices are shared through indices rather than copied per
        /// triangle, and the sweep always covers the full circle. The default side count uses the
        /// larger of the two radii.
        /// </summary>
        public static void AddSmoothCone(this MeshGeometry3D mesh, Point3D endCentre, Vector3D axis, double radius1, double radius2, int? numSides = null, bool addEndCap1 = false, bool addEndCap2 = false)
        {
            // A larger radius of less than 1/256 gives 0 sides. Then deltaTheta is infinite and no
            // faces are added.
            numSides = numSides ?? (int)(Math.Max(radius1, radius2) * 256);

            Vector3D v = (axis.Z < -0.01) || (axis.Z > 0.01)
                ? new Vector3D(axis.Z, axis.Z, -axis.X - axis.Y)
                : new Vector3D(-axis.Y - axis.Z, axis.X, axis.X);
            var w = Vector3D.CrossProduct(v, axis);
            var v2 = v;
            var w2 = w;
            // v2 and w2 are copied before v and w are scaled, so both pairs start from the same
            // unscaled directions. A radius of 0 here gives zero vectors, and the ring collapses
            // to the centre point.
            v *= radius1 / v.Length;
            w *= radius1 / w.Length;
            v2 *= radius2 / v2.Length;
            w2 *= radius2 / w2.Length;

            double deltaTheta = (2 * Math.PI) / numSides.Value;

            if (addEndCap1)
            {
                // The centre is stored first, so the ring vertices take indices centreIndex+1 to
                // centreIndex+numSides.
                int centreIndex = mesh.Positions.Count;

                mesh.Positions.Add(endCentre);

                // Now create the end cap.
                for (double theta = 0; theta < numSides; theta++)
                {
                    var currentPoint = endCentre + (Math.Cos(theta * deltaTheta) * v) + (Math.Sin(theta * deltaTheta) * w);
                    mesh.Positions.Add(currentPoint);
                }

                // prev starts at the last ring vertex, so the first fan triangle closes the loop
                // between the last ring vertex and the first.
                int prev = mesh.Positions.Count - 1;
                int next = centreIndex + 1;
                for (double k = 0; k < numSides; k++)
                {
                    mesh.TriangleIndices.Add(centreIndex);
                    mesh.TriangleIndices.Add(prev);
                    mesh.TriangleIndices.Add(next);
                    prev = next;
                    next++;
                }
            }

            if (addEndCap2)
            {
                int centreIndex = mesh.Positions.Count;
                Point3D oppCentre = endCentre + axis;
                mesh.Positions.Add(oppCentre);

                for (double theta = 0; theta < numSides; theta++)
                {
                    var currentPoint = oppCentre + (Math.Cos(theta * deltaTheta) * v2) + (Math.Sin(theta * deltaTheta) * w2);
                    mesh.Positions.Add(currentPoint);
                }

                int prev = mesh.Positions.Count - 1;
                int next = centreIndex + 1;
                for (double k = 0; k < numSides; k++)
                {
                    mesh.TriangleIndices.Add(centreIndex);
                    // next and prev are swapped compared with cap 1, so this cap faces the other
                    // way.
                    mesh.TriangleIndices.Add(next);
                    mesh.TriangleIndices.Add(prev);
                    prev = next;
                    next++;
                }
            }

            // Now iterate over the outside wall of the cylinder.
            int firstCircleIndex = mesh.Positions.Count;
            for (double j = 0; j < numSides; j++)
            {
                var currentVertex = endCentre + (Math.Cos(j * deltaTheta) * v) + (Math.Sin(j * deltaTheta) * w);
                mesh.Positions.Add(currentVertex);
                var oppVertex = endCentre + axis + (Math.Cos(j * deltaTheta) * v2) + (Math.Sin(j * deltaTheta) * w2);
                mesh.Positions.Add(oppVertex);
            }

            // Starting from the last pair means the first quad joins the last angle back to angle
            // 0, which closes the wall.
            int prev2 = mesh.Positions.Count - 2;
            int next2 = prev2 + 1;
            int firstCurrentVertexIndex = firstCircleIndex;
            int firstOppVertexIndex = firstCurrentVertexIndex + 1;
            for (double h = 0; h < numSides; h++)
            {
                mesh.TriangleIndices.Add(prev2);
                mesh.TriangleIndices.Add(next2);
                mesh.TriangleIndices.Add(firstOppVertexIndex);

                mesh.TriangleIndices.Add(prev2);
                mesh.TriangleIndices.Add(firstOppVertexIndex);
                mesh.TriangleIndices.Add(firstCurrentVertexIndex);
                prev2 = firstCurrentVertexIndex;
                firstCurrentVertexIndex += 2;
                next2 = firstOppVertexIndex;
                firstOppVertexIndex += 2;
            }
        }

        /// <summary>
        /// Add a closed prism along the line between two vertices.
        /// </summary>
        /// <param name="mesh">
        /// Mesh to add to.
        /// </param>
        /// <param name="point1">
        /// First vertex.
        /// </param>
        /// <param name="point2">
        /// Second vertex.
        /// </param>
        /// <param name="up">
        /// Direction of "up" for this rectangle.
        /// </param>
        /// <param name="thickness">
        /// Thickness of the rectangle around the lines drawn between the two vertices. Default is 0.01.
        /// </param>
        public static void AddLineSegment(this MeshGeometry3D mesh, Point3D point1, Point3D point2, Vector3D up, double thickness = 0.01)
        {
            // Get the vector from the first to second vertices.
            Vector3D vecLine = point2 - point1;

            // Set the width to be a small amount.
            Vector3D vecW = up.Scale(thickness / 2);

            // Get a vector which is at right angles to the line and the width.
            Vector3D vecL = Vector3D.CrossProduct(vecLine, vecW);

            // Set the length to be a small amount.
            vecL = vecL.Scale(thickness / 2);

            // Use the two calculated vectors to form four vertices around the first vertex of the line.
            var a1 = point1 + vecW + vecL; // Top left
            var b1 = point1 - vecW + vecL; // Bottom left
            var c1 = point1 + vecW - vecL; // Top right
            var d1 = point1 - vecW - vecL; // Bottom right

            // Use the two calculated vectors to form four vertices around the second vertex of the line.
            var a2 = point2 + vecW + vecL; // Top left
            var b2 = point2 - vecW + vecL; // Bottom left
            var c2 = point2 + vecW - vecL; // Top right
            var d2 = point2 - vecW - vecL; // Bottom right

            // Now we have eight vertices, build triangles from these. Between them, these form a closed prism of a line, with six faces.
            mesh.AddTriangle(a1, b1, b2);
            mesh.AddTriangle(a1, b2, a2);
            mesh.AddTriangle(a1, a2, c2);
            mesh.AddTriangle(a1, c2, c1);
            mesh.AddTriangle(c1, c2, d2);
            mesh.AddTriangle(c1, d2, d1);
            mesh.AddTriangle(d1, d2, b2);
            mesh.AddTriangle(d1, b2, b1);
            mesh.AddTriangle(a1, c1, d1);
            mesh.AddTriangle(a1, d1, b1);
            mesh.AddTriangle(a2, b2, d2);
            mesh.AddTriangle(a2, d2, c2);
        }

        /// <summary>
        /// Sets the geometry and material of the model to a text label (2 triangles, or 4 if double sided).
        /// Any other geometry and material of the model will be replaced.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="text">The text.</param>
        /// <param name="fontFamily">The font family.</param>
        /// <param name="fontWeight">The font weight.</param>
        /// <param name="textColor">The text color.</param>
        /// <param name="doubleSided">if set to <c>true</c> [double sided].</param>
        /// <param name="height">The height.</param>
        /// <param name="centre">The centre.</param>
        /// <param name="over">The over.</param>
        /// <param name="up">Direction of "up" for this rectangle.</param>
        public static void AddTextLabelReplacing(this GeometryModel3D model, string text, string fontFamily, FontWeight fontWeight, Brush textColor, bool doubleSided, double height, Point3D centre, Vector3D over, Vector3D up)
        {
            // Add materials for the faces of the quad.
            var diffuseMaterial = new DiffuseMaterial
            {
                Brush = new VisualBrush(new System.Windows.Controls.TextBlock(new Run(text))
                {
                    Foreground = textColor,
                    FontFamily = new FontFamily(fontFamily),
                    FontWeight = fontWeight
                })
            };

            // Calculate the total length of the text for the current height.
            double length = text.Length * height;

            // Calculate the vertices of the quad.
            Point3D bottomLeft = centre - ((length / 2) * over) - ((height / 2) * up);
            Point3D topLeft = bottomLeft + (up * 1.0 * height);
            Point3D bottomRight = bottomLeft + (over * length);
            Point3D topRight = bottomLeft + (up * 1.0 * height) + (over * length);

            // Add a mesh for the quad.
            var diffuseMesh = new MeshGeometry3D
            {
                Positions = new Point3DCollection { bottomLeft, topLeft, bottomRight, topRight }
            };

            // Add the vertices of the back of the quad now if we are drawing both sides.
            if (doubleSided)
            {
                // The back face repeats the same four positions. Its triangles use the reverse
                // winding, and its texture coordinates are mirrored in U so the text still reads
                // left to right from behind.
                diffuseMesh.Positions.Add(bottomLeft);
                diffuseMesh.Positions.Add(topLeft);
                diffuseMesh.Positions.Add(bottomRight);
                diffuseMesh.Positions.Add(topRight);
            }

            // Add the bottom triangle.
            diffuseMesh.TriangleIndices.Add(0);
            diffuseMesh.TriangleIndices.Add(3);
            diffuseMesh.TriangleIndices.Add(1);

            // Add the top triangle.
            diffuseMesh.TriangleIndices.Add(0);
            diffuseMesh.TriangleIndices.Add(2);
            diffuseMesh.TriangleIndices.Add(3);

            // Add the back two triangles if we are drawing both sides.
            if (doubleSided)
            {
                // Add the back bottom triangle.
                diffuseMesh.TriangleIndices.Add(4);
                diffuseMesh.TriangleIndices.Add(5);
                diffuseMesh.TriangleIndices.Add(7);

                // Add the back top triangle.
                diffuseMesh.TriangleIndices.Add(4);
                diffuseMesh.TriangleIndices.Add(7);
                diffuseMesh.TriangleIndices.Add(6);
            }

            // Texture coordinates line up with the position order: bottomLeft=(0,1),
            // topLeft=(0,0), bottomRight=(1,1), topRight=(1,0). V runs downward in texture space.
            diffuseMesh.TextureCoordinates.Add(new Point(0, 1));
            diffuseMesh.TextureCoordinates.Add(new Point(0, 0));
            diffuseMesh.TextureCoordinates.Add(new Point(1, 1));
            diffuseMesh.TextureCoordinates.Add(new Point(1, 0));

            // Add in the texture coordinates for the back of the quad now if we are drawing both side.
            if (doubleSided)
            {
                diffuseMesh.TextureCoordinates.Add(new Point(1, 1));
                diffuseMesh.TextureCoordinates.Add(new Point(1, 0));
                diffuseMesh.TextureCoordinates.Add(new Point(0, 1));
                diffuseMesh.TextureCoordinates.Add(new Point(0, 0));
            }

            // Assign the diffuse mesh and material.
            model.Geometry = diffuseMesh;
            model.Material = diffuseMaterial;
        }
    }
}
