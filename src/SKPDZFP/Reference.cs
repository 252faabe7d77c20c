namespace OrderService.SKPDZFP {
    using System.Runtime.Serialization;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class CancelPayRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public double hsje;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public double bhsje;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public double se;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string http_hc;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string identity;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string buyername;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string phone;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string orderno;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string invoicedate;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string clerk;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string salephone;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string saleaddress;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string saletaxnum;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string kptype;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public string fpdm;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public string fphm;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=16)]
        public BillingDetail[] detail;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=17)]
        public string fpqqlsh;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=18)]
        public string message;
        
        public CancelPayRequestBody() {
        }
        
        public CancelPayRequestBody(double hsje, double bhsje, double se, string http_hc, string identity, string buyername, string phone, string orderno, string invoicedate, string clerk, string salephone, string saleaddress, string saletaxnum, string kptype, string fpdm, string fphm, BillingDetail[] detail, string fpqqlsh, string message) {
            this.hsje = hsje;
            this.bhsje = bhsje;
            this.se = se;
            this.http_hc = http_hc;
            this.identity = identity;
            this.buyername = buyername;
            this.phone = phone;
            this.orderno = orderno;
            this.invoicedate = invoicedate;
            this.clerk = clerk;
            this.salephone = salephone;
            this.saleaddress = saleaddress;
            this.saletaxnum = saletaxnum;
            this.kptype = kptype;
            this.fpdm = fpdm;
            this.fphm = fphm;
            this.detail = detail;
            this.fpqqlsh = fpqqlsh;
            this.message = message;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class CancelPay_SKPRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string oldfpqqlsh;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public int nbgbj;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public double hsje;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public double bhsje;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public double se;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string http_hc;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string identity;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string buyername;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string phone;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string orderno;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string invoicedate;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string clerk;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string salephone;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string saleaddress;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public string saletaxnum;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public string kptype;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=16)]
        public string fpdm;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=17)]
        public string fphm;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=18)]
        public BillingDetail[] detail;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=19)]
        public string fpqqlsh;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=20)]
        public string message;
        
        public CancelPay_SKPRequestBody() {
        }
        
        public CancelPay_SKPRequestBody(string oldfpqqlsh, int nbgbj, double hsje, double bhsje, double se, string http_hc, string identity, string buyername, string phone, string orderno, string invoicedate, string clerk, string salephone, string saleaddress, string saletaxnum, string kptype, string fpdm, string fphm, BillingDetail[] detail, string fpqqlsh, string message) {
            this.oldfpqqlsh = oldfpqqlsh;
            this.nbgbj = nbgbj;
            this.hsje = hsje;
            this.bhsje = bhsje;
            this.se = se;
            this.http_hc = http_hc;
            this.identity = identity;
            this.buyername = buyername;
            this.phone = phone;
            this.orderno = orderno;
            this.invoicedate = invoicedate;
            this.clerk = clerk;
            this.salephone = salephone;
            this.saleaddress = saleaddress;
            this.saletaxnum = saletaxnum;
            this.kptype = kptype;
            this.fpdm = fpdm;
            this.fphm = fphm;
            this.detail = detail;
            this.fpqqlsh = fpqqlsh;
            this.message = message;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class BillingDetail {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string price;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string taxrate;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string unit;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string goodsname;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string hsbz;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string spbm;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string fphxz;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public int tckt_inx;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public int sp_id;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public double xssl;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public double sl;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string num;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public int inx;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string taxfreeamt;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public string tax;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public string taxamt;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=16)]
        public double hsje;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=17)]
        public double bhsje;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=18)]
        public double se;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=19)]
        public string spec;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=20)]
        public string zsbm;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=21)]
        public string yhzcbs;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=22)]
        public string zzstsgl;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=23)]
        public string lslbs;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SKPDZFP.WebService1Soap")]
    public interface WebService1Soap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/HelloWorld", ReplyAction="*")]
        OrderService.SKPDZFP.HelloWorldResponse HelloWorld(OrderService.SKPDZFP.HelloWorldRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/HelloWorld", ReplyAction="*")]
        System.Threading.Tasks.Task<OrderService.SKPDZFP.HelloWorldResponse> HelloWorldAsync(OrderService.SKPDZFP.HelloWorldRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CancelPay", ReplyAction="*")]
        OrderService.SKPDZFP.CancelPayResponse CancelPay(OrderService.SKPDZFP.CancelPayRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CancelPay", ReplyAction="*")]
        System.Threading.Tasks.Task<OrderService.SKPDZFP.CancelPayResponse> CancelPayAsync(OrderService.SKPDZFP.CancelPayRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CancelPay_SKP", ReplyAction="*")]
        OrderService.SKPDZFP.CancelPay_SKPResponse CancelPay_SKP(OrderService.SKPDZFP.CancelPay_SKPRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CancelPay_SKP", ReplyAction="*")]
        System.Threading.Tasks.Task<OrderService.SKPDZFP.CancelPay_SKPResponse> CancelPay_SKPAsync(OrderService.SKPDZFP.CancelPay_SKPRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class HelloWorldRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HelloWorld", Namespace="http://tempuri.org/", Order=0)]
        public OrderService.SKPDZFP.HelloWorldRequestBody Body;
        
        public HelloWorldRequest() {
        }
        
        public HelloWorldRequest(OrderService.SKPDZFP.HelloWorldRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class HelloWorldRequestBody {
        
        public HelloWorldRequestBody() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class HelloWorldResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HelloWorldResponse", Namespace="http://tempuri.org/", Order=0)]
        public OrderService.SKPDZFP.HelloWorldResponseBody Body;
        
        public HelloWorldResponse() {
        }
        
        public HelloWorldResponse(OrderService.SKPDZFP.HelloWorldResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class HelloWorldResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string HelloWorldResult;
        
        public HelloWorldResponseBody() {
        }
        
        public HelloWorldResponseBody(string HelloWorldResult) {
            this.HelloWorldResult = HelloWorldResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CancelPayRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CancelPay", Namespace="http://tempuri.org/", Order=0)]
        public OrderService.SKPDZFP.CancelPayRequestBody Body;
        
        public CancelPayRequest() {
        }
        
        public CancelPayRequest(OrderService.SKPDZFP.CancelPayRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CancelPayResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CancelPayResponse", Namespace="http://tempuri.org/", Order=0)]
        public OrderService.SKPDZFP.CancelPayResponseBody Body;
        
        public CancelPayResponse() {
        }
        
        public CancelPayResponse(OrderService.SKPDZFP.CancelPayResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class CancelPayResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int CancelPayResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string fpqqlsh;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string message;
        
        public CancelPayResponseBody() {
        }
        
        public CancelPayResponseBody(int CancelPayResult, string fpqqlsh, string message) {
            this.CancelPayResult = CancelPayResult;
            this.fpqqlsh = fpqqlsh;
            this.message = message;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CancelPay_SKPRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CancelPay_SKP", Namespace="http://tempuri.org/", Order=0)]
        public OrderService.SKPDZFP.CancelPay_SKPRequestBody Body;
        
        public CancelPay_SKPRequest() {
        }
        
        public CancelPay_SKPRequest(OrderService.SKPDZFP.CancelPay_SKPRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CancelPay_SKPResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CancelPay_SKPResponse", Namespace="http://tempuri.org/", Order=0)]
        public OrderService.SKPDZFP.CancelPay_SKPResponseBody Body;
        
        public CancelPay_SKPResponse() {
        }
        
        public CancelPay_SKPResponse(OrderService.SKPDZFP.CancelPay_SKPResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class CancelPay_SKPResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public int CancelPay_SKPResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string fpqqlsh;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string message;
        
        public CancelPay_SKPResponseBody() {
        }
        
        public CancelPay_SKPResponseBody(int CancelPay_SKPResult, string fpqqlsh, string message) {
            this.CancelPay_SKPResult = CancelPay_SKPResult;
            this.fpqqlsh = fpqqlsh;
            this.message = message;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class WebService1SoapClient : System.ServiceModel.ClientBase<OrderService.SKPDZFP.WebService1Soap>, OrderService.SKPDZFP.WebService1Soap {
        
        public WebService1SoapClient() {
        }
        
        public WebService1SoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WebService1SoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WebService1SoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WebService1SoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        OrderService.SKPDZFP.HelloWorldResponse OrderService.SKPDZFP.WebService1Soap.HelloWorld(OrderService.SKPDZFP.HelloWorldRequest request) {
            return base.Channel.HelloWorld(request);
        }
        
        public string HelloWorld() {
            OrderService.SKPDZFP.HelloWorldRequest inValue = new OrderService.SKPDZFP.HelloWorldRequest();
            inValue.Body = new OrderService.SKPDZFP.HelloWorldRequestBody();
            OrderService.SKPDZFP.HelloWorldResponse retVal = ((OrderService.SKPDZFP.WebService1Soap)(this)).HelloWorld(inValue);
            return retVal.Body.HelloWorldResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<OrderService.SKPDZFP.HelloWorldResponse> OrderService.SKPDZFP.WebService1Soap.HelloWorldAsync(OrderService.SKPDZFP.HelloWorldRequest request) {
            return base.Channel.HelloWorldAsync(request);
        }
        
        public System.Threading.Tasks.Task<OrderService.SKPDZFP.HelloWorldResponse> HelloWorldAsync() {
            OrderService.SKPDZFP.HelloWorldRequest inValue = new OrderService.SKPDZFP.HelloWorldRequest();
            inValue.Body = new OrderService.SKPDZFP.HelloWorldRequestBody();
            return ((OrderService.SKPDZFP.WebService1Soap)(this)).HelloWorldAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        OrderService.SKPDZFP.CancelPayResponse OrderService.SKPDZFP.WebService1Soap.CancelPay(OrderService.SKPDZFP.CancelPayRequest request) {
            return base.Channel.CancelPay(request);
        }
        
        public int CancelPay(double hsje, double bhsje, double se, string http_hc, string identity, string buyername, string phone, string orderno, string invoicedate, string clerk, string salephone, string saleaddress, string saletaxnum, string kptype, string fpdm, string fphm, OrderService.SKPDZFP.BillingDetail[] detail, ref string fpqqlsh, ref string message) {
            OrderService.SKPDZFP.CancelPayRequest inValue = new OrderService.SKPDZFP.CancelPayRequest();
            inValue.Body = new OrderService.SKPDZFP.CancelPayRequestBody();
            inValue.Body.hsje = hsje;
            inValue.Body.bhsje = bhsje;
            inValue.Body.se = se;
            inValue.Body.http_hc = http_hc;
            inValue.Body.identity = identity;
            inValue.Body.buyername = buyername;
            inValue.Body.phone = phone;
            inValue.Body.orderno = orderno;
            inValue.Body.invoicedate = invoicedate;
            inValue.Body.clerk = clerk;
            inValue.Body.salephone = salephone;
            inValue.Body.saleaddress = saleaddress;
            inValue.Body.saletaxnum = saletaxnum;
            inValue.Body.kptype = kptype;
            inValue.Body.fpdm = fpdm;
            inValue.Body.fphm = fphm;
            inValue.Body.detail = detail;
            inValue.Body.fpqqlsh = fpqqlsh;
            inValue.Body.message = message;
            OrderService.SKPDZFP.CancelPayResponse retVal = ((OrderService.SKPDZFP.WebService1Soap)(this)).CancelPay(inValue);
            fpqqlsh = retVal.Body.fpqqlsh;
            message = retVal.Body.message;
            return retVal.Body.CancelPayResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<OrderService.SKPDZFP.CancelPayResponse> OrderService.SKPDZFP.WebService1Soap.CancelPayAsync(OrderService.SKPDZFP.CancelPayRequest request) {
            return base.Channel.CancelPayAsync(request);
        }
        
        public System.Threading.Tasks.Task<OrderService.SKPDZFP.CancelPayResponse> CancelPayAsync(double hsje, double bhsje, double se, string http_hc, string identity, string buyername, string phone, string orderno, string invoicedate, string clerk, string salephone, string saleaddress, string saletaxnum, string kptype, string fpdm, string fphm, OrderService.SKPDZFP.BillingDetail[] detail, string fpqqlsh, string message) {
            OrderService.SKPDZFP.CancelPayRequest inValue = new OrderService.SKPDZFP.CancelPayRequest();
            inValue.Body = new OrderService.SKPDZFP.CancelPayRequestBody();
            inValue.Body.hsje = hsje;
            inValue.Body.bhsje = bhsje;
            inValue.Body.se = se;
            inValue.Body.http_hc = http_hc;
            inValue.Body.identity = identity;
            inValue.Body.buyername = buyername;
            inValue.Body.phone = phone;
            inValue.Body.orderno = orderno;
            inValue.Body.invoicedate = invoicedate;
            inValue.Body.clerk = clerk;
            inValue.Body.salephone = salephone;
            inValue.Body.saleaddress = saleaddress;
            inValue.Body.saletaxnum = saletaxnum;
            inValue.Body.kptype = kptype;
            inValue.Body.fpdm = fpdm;
            inValue.Body.fphm = fphm;
            inValue.Body.detail = detail;
            inValue.Body.fpqqlsh = fpqqlsh;
            inValue.Body.message = message;
            return ((OrderService.SKPDZFP.WebService1Soap)(this)).CancelPayAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        OrderService.SKPDZFP.CancelPay_SKPResponse OrderService.SKPDZFP.WebService1Soap.CancelPay_SKP(OrderService.SKPDZFP.CancelPay_SKPRequest request) {
            return base.Channel.CancelPay_SKP(request);
        }
        
        public int CancelPay_SKP(string oldfpqqlsh, int nbgbj, double hsje, double bhsje, double se, string http_hc, string identity, string buyername, string phone, string orderno, string invoicedate, string clerk, string salephone, string saleaddress, string saletaxnum, string kptype, string fpdm, string fphm, OrderService.SKPDZFP.BillingDetail[] detail, ref string fpqqlsh, ref string message) {
            OrderService.SKPDZFP.CancelPay_SKPRequest inValue = new OrderService.SKPDZFP.CancelPay_SKPRequest();
            inValue.Body = new OrderService.SKPDZFP.CancelPay_SKPRequestBody();
            inValue.Body.oldfpqqlsh = oldfpqqlsh;
            inValue.Body.nbgbj = nbgbj;
            inValue.Body.hsje = hsje;
            inValue.Body.bhsje = bhsje;
            inValue.Body.se = se;
            inValue.Body.http_hc = http_hc;
            inValue.Body.identity = identity;
            inValue.Body.buyername = buyername;
            inValue.Body.phone = phone;
            inValue.Body.orderno = orderno;
            inValue.Body.invoicedate = invoicedate;
            inValue.Body.clerk = clerk;
            inValue.Body.salephone = salephone;
            inValue.Body.saleaddress = saleaddress;
            inValue.Body.saletaxnum = saletaxnum;
            inValue.Body.kptype = kptype;
            inValue.Body.fpdm = fpdm;
            inValue.Body.fphm = fphm;
            inValue.Body.detail = detail;
            inValue.Body.fpqqlsh = fpqqlsh;
            inValue.Body.message = message;
            OrderService.SKPDZFP.CancelPay_SKPResponse retVal = ((OrderService.SKPDZFP.WebService1Soap)(this)).CancelPay_SKP(inValue);
            fpqqlsh = retVal.Body.fpqqlsh;
            message = retVal.Body.message;
            return retVal.Body.CancelPay_SKPResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<OrderService.SKPDZFP.CancelPay_SKPResponse> OrderService.SKPDZFP.WebService1Soap.CancelPay_SKPAsync(OrderService.SKPDZFP.CancelPay_SKPRequest request) {
            return base.Channel.CancelPay_SKPAsync(request);
        }
        
        public System.Threading.Tasks.Task<OrderService.SKPDZFP.CancelPay_SKPResponse> CancelPay_SKPAsync(string oldfpqqlsh, int nbgbj, double hsje, double bhsje, double se, string http_hc, string identity, string buyername, string phone, string orderno, string invoicedate, string clerk, string salephone, string saleaddress, string saletaxnum, string kptype, string fpdm, string fphm, OrderService.SKPDZFP.BillingDetail[] detail, string fpqqlsh, string message) {
            OrderService.SKPDZFP.CancelPay_SKPRequest inValue = new OrderService.SKPDZFP.CancelPay_SKPRequest();
            inValue.Body = new OrderService.SKPDZFP.CancelPay_SKPRequestBody();
            inValue.Body.oldfpqqlsh = oldfpqqlsh;
            inValue.Body.nbgbj = nbgbj;
            inValue.Body.hsje = hsje;
            inValue.Body.bhsje = bhsje;
            inValue.Body.se = se;
            inValue.Body.http_hc = http_hc;
            inValue.Body.identity = identity;
            inValue.Body.buyername = buyername;
            inValue.Body.phone = phone;
            inValue.Body.orderno = orderno;
            inValue.Body.invoicedate = invoicedate;
            inValue.Body.clerk = clerk;
            inValue.Body.salephone = salephone;
            inValue.Body.saleaddress = saleaddress;
            inValue.Body.saletaxnum = saletaxnum;
            inValue.Body.kptype = kptype;
            inValue.Body.fpdm = fpdm;
            inValue.Body.fphm = fphm;
            inValue.Body.detail = detail;
            inValue.Body.fpqqlsh = fpqqlsh;
            inValue.Body.message = message;
            return ((OrderService.SKPDZFP.WebService1Soap)(this)).CancelPay_SKPAsync(inValue);
        }
    }
}
