// 方案包 XML 的格式。平台 api/services/WePlatform/WePackage/GetPackageXml?no= 返回 JSON
// {"id":"P001","xml":"<package ...>...</package>"}（WePackageXmlDto），xml 为下列元素树，属性都是字符串：
//   package(no, name)
//     round(no, name, index 可省略，默认按顺序从 1 起)
//       block(no, name)
//         flow(no, name)
//           node(no, name 可省略)      流程节点；node 里可再嵌 node，表示下一步
//             scene(no, name, path)   no 为场景编号，与 GetPackageDetail 的 Scenes[].Id 对应，path 与 Scenes[].Path 对应
//               variable(name, value) 场景变量的默认值
// 例：
// <package no="P001" name="城市内涝应急处置">
//   <round no="R1" index="1" name="第一轮">
//     <block no="R1B1" name="预警响应">
//       <flow no="R1B1F1" name="预警发布">
//         <node no="R1B1F1N1">
//           <scene no="S001" name="接到暴雨预警" path="Round1/S001">
//             <variable name="Rainfall" value="80mm" />
//           </scene>
//           <node no="R1B1F1N2">
//             <scene no="S002" name="启动应急响应" path="Round1/S002" />
//           </node>
//         </node>
//       </flow>
//     </block>
//   </round>
// </package>

using System.Collections;
using System.Linq;
using System.Xml.Linq;
using WeEngine.CommonDto.WeInfo;

namespace WeEngine.Packages
{
    public static class PackageXmlExtensions
    {
        /// <summary>
        /// 解析为界面结构树；没有 XML 时返回 null
        /// </summary>
        public static PackageNode ToPackage(this WePackageXmlDto dto)
        {
            var root = Root(dto);
            return root == null ? null : ToPackageNode(root);
        }

        /// <summary>
        /// 解析为流程数据树（所有节点未开始）；没有 XML 时返回 null
        /// </summary>
        public static PackageDataNode ToDataNode(this WePackageXmlDto dto)
        {
            var root = Root(dto);
            if (root == null)
            {
                return null;
            }
            var package = new PackageDataNode { Id = Attr(root, "no"), Name = Attr(root, "name"), PackageNo = Attr(root, "no") };
            foreach (var r in root.Elements("round"))
            {
                int index;
                package.Children.Add(new RoundDataNode
                {
                    Id = Attr(r, "no"),
                    Name = Attr(r, "name"),
                    RoundIndex = int.TryParse(Attr(r, "index"), out index) ? index : package.Children.Count + 1,
                    Children = r.Elements("block").Select(b => new BlockDataNode
                    {
                        Id = Attr(b, "no"),
                        Name = Attr(b, "name"),
                        Children = b.Elements("flow").Select(f => new FlowDataNode
                        {
                            Id = Attr(f, "no"),
                            Name = Attr(f, "name"),
                            Children = f.Elements("node").Select(ToFlowNode).ToList()
                        }).ToList()
                    }).ToList()
                });
            }
            return package;
        }

        private static XElement Root(WePackageXmlDto dto)
        {
            return string.IsNullOrWhiteSpace(dto?.Xml) ? null : XDocument.Parse(dto.Xml).Root;
        }

        private static string Attr(XElement e, string name)
        {
            return (string)e.Attribute(name);
        }

        private static FlowNodeDataNode ToFlowNode(XElement e)
        {
            return new FlowNodeDataNode
            {
                Id = Attr(e, "no"),
                Name = Attr(e, "name"),
                SceneNodes = e.Elements("scene").Select(s => new SceneDataNode
                {
                    Id = Attr(s, "no"),
                    Name = Attr(s, "name"),
                    Path = Attr(s, "path"),
                    Variables = s.Elements("variable").Where(v => v.Attribute("name") != null).Aggregate(new Hashtable(), (t, v) =>
                    {
                        t[Attr(v, "name")] = Attr(v, "value");
                        return t;
                    })
                }).ToList(),
                Children = e.Elements("node").Select(ToFlowNode).ToList()
            };
        }

        private static PackageNode ToPackageNode(XElement e)
        {
            return new PackageNode
            {
                Id = Attr(e, "no"),
                Name = Attr(e, "name"),
                NodeType = e.Name.LocalName,
                Path = Attr(e, "path"),
                Children = e.Elements().Where(a => a.Name.LocalName != "variable").Select(ToPackageNode).ToList()
            };
        }
    }
}
