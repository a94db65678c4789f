/*
 * Builds a small TrimBim reference model in memory. It holds one billboard geometry on layer
 * TESTLAYER with one surface material, attached to a single entity of class testClass, and is
 * serialised under the file name test.tst.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Technology.ModelViewerCore.Data;
using Brimeto.Technology.TrimBim.Builder;
using Brimeto.Technology.TrimBim;
using Tekla.Structures.Geometry3d;
using Tekla.Common.Geometry;
using System.Drawing;
using Vector3 = Tekla.Common.Geometry.Vector3;
using Point = Tekla.Structures.Geometry3d.Point;

namespace TimberFrame.DashboardCode.TrimBim
{
   public class TrimBimTester
    {
        public static ReferenceFileTrimBim CreateReferenceFileTrimBimFromShape(List<Vector3> vertices)
        {
            // A null list or one with fewer than 64000 vertices builds the model; 64000 or more
            // returns null.
            if (vertices == null || vertices.Count < 64000)
            {
                // Coordinates are divided by 1000 before use, so the origin translation stays
                // zero.
                var scale = 1000.0;
                var v2 = vertices?.Select(x => new Vector3(x.X / scale, x.Y / scale, x.Z / scale));
                var builder = new Brimeto.Technology.TrimBim.Builder.TrimBimModelBuilder();

                var layer = builder.GeometryBuilder.LayerBuilder.Add("TESTLAYER");
                var billboard = new Billboard();
                var geometryDefinition = builder.GeometryBuilder.GeometryDefinitionBuilder.Add(billboard);
                var surfaceMaterial = new SurfaceMaterial(Color.FromArgb(255, 0, 154, 217), 4294967295U, default(Sidedness), default(LineStyle), 0.04f, 1f);
                var materialHandle = builder.GeometryBuilder.SurfaceMaterialBuilder.Add(surfaceMaterial);

                var t2 = new Point(0, 0, 0);
                var tv2 = Transform3Factory.CreateTranslate(new Vector3((t2.X / scale), (t2.Y / scale), (t2.Z / scale)));
                // The affine transform is built from UnitY, UnitZ and UnitX, in that order, and is
                // applied to the translation to give the entity's transform.
                var transform3 = new AffineTransform3(UnitVector3.UnitY, UnitVector3.UnitZ, UnitVector3.UnitX);
                var r = transform3.Transform(tv2);

                // A new Guid on each call gives every serialised model a distinct entity identity.
                var guididentifier = new GuidIdentifier(Guid.NewGuid());
                var entityInfo = new EntityInformation(guididentifier, "testClass", r);
                // The instance ties the entity, geometry, material and layer together using an
                // identity transform.
                builder.GeometryBuilder.GeometryInstanceBuilder.Add(
                  builder.EntityBuilder.Add(entityInfo),
                  AffineTransform3.Identity,
                  geometryDefinition,
                   materialHandle,
                   layer);

                var modelSerializer = new Brimeto.Technology.TrimBim.Builder.FlatBuffers.ModelSerializer(builder);
                return new ReferenceFileTrimBim(modelSerializer.Serialize(), "test.tst");
            }
            else
            {
                return null;
            }
        }
    }
}
