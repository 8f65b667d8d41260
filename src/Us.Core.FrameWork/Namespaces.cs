// 调用方引用但没有类型需要的命名空间
namespace Us.Core.BLL.Sys { }
namespace Us.Core.FrameWork.UsTools.WebMVC { }
namespace Us.Core.FrameWork.UsOBasic.K_I18N_Core { }
namespace Us.Standard.UsTools.Core { }
namespace Us.Standard.UsTools.UsFile { }
